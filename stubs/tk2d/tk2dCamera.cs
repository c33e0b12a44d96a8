// Stand-in for 2D Toolkit (tk2d): tk2dCamera beside its Camera, the attach points and the static batcher.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Wraps the Camera on the same GameObject; the UI camera is the first active one.</summary>
[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    internal Camera ScreenCamera { get { return GetComponent<Camera>(); } }

    /// <summary>The first active, enabled tk2dCamera's Camera, else Camera.main.</summary>
    internal static Camera UICamera()
    {
        foreach (tk2dCamera tk2dCam in Object.FindObjectsOfType(typeof(tk2dCamera)))
        {
            Camera cam = tk2dCam.ScreenCamera;
            if (tk2dCam.enabled && cam != null && cam.enabled) return cam;
        }
        return Camera.main;
    }
}

/// <summary>Points on a sprite other objects hang from (e.g. the player's jetpack and drill).</summary>
public class tk2dSpriteAttachPoint : MonoBehaviour
{
    public List<Transform> attachPoints = new List<Transform>();
}

/// <summary>Merges child sprites into one mesh in the editor; at run time only its renderer is left.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
}
