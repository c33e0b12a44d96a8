/*
 * Camera behaviour base; GameCameraManager calls Init whenever it switches controller or target.
 */
using UnityEngine;

public abstract class BaseCameraController : CacheBehaviour
{
	public abstract void Init();
}
