/*
 * Scene-wide access point for the camera. It holds the follow target, the active controller, the
 * letterbox renderers and the shake effect. Awake finds the TopLetterBox and BottomLetterBox
 * children and maps each camera type to a controller on this object. Start then activates the
 * inspector's choice.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCameraManager : MonoBehaviour
{
	private BaseCameraController _currentController;
	private Renderer _topLetterBox;
    private Renderer _bottomLetterBox;

	private CameraShakeEffect _cameraShakeEffect;

	private static GameCameraManager _instance;

	private Transform _target;

	/// <summary>
	/// The map is static, so each manager's Awake rebuilds it, and SetCamera needs Awake to have
	/// run first.
	/// </summary>
	private static Dictionary<CameraTypeEnum, BaseCameraController> _controllers;
	[SerializeField]
	private CameraTypeEnum step;

	/// <summary>
	/// Finds the manager with FindObjectOfType and caches it. While none exists, it warns and
	/// returns null on each access.
	/// </summary>
	public static GameCameraManager instance
	{
		get {
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameCameraManager>();
				if (_instance == null)
				{
					Debug.LogWarning("GameCameraManager object not found!");
				}
			}
			return _instance;
		}
	}

	public Transform Target
	{
		get
		{
			return _target;
		}
	}

	void Awake()
	{
        Transform cachedTransform = transform;

        _topLetterBox = cachedTransform.FindChild("TopLetterBox").GetComponent<Renderer>();
        _bottomLetterBox = cachedTransform.FindChild("BottomLetterBox").GetComponent<Renderer>();

		_cameraShakeEffect = GetComponent<CameraShakeEffect>();

		_controllers = new Dictionary<CameraTypeEnum, BaseCameraController>{
			{ CameraTypeEnum.Step, GetComponent<StepCameraController>() },
			{ CameraTypeEnum.FocusPlayer, GetComponent<FocusCameraController>() },
			{ CameraTypeEnum.FollowPlayerYAxis, GetComponent<FollowPlayerYAxisCameraController>() }
		};
	}

	void Start()
	{
		SetCamera(step);
	}

	public void SetCamera(CameraTypeEnum cameraType)
	{
		if (_currentController != null){
			_currentController.enabled = false;
		}

		// The old controller is disabled first, and Init runs before the new one is enabled. Every
		// type passed in must have its controller component on this object.
		_currentController = _controllers[cameraType];
		_currentController.Init();
		_currentController.enabled = true;
	}

	public void SetTarget(Transform target)
	{
		// Controllers take their offset again only when the target really changes.
		if (_target != target)
		{
			_target = target;
			if (_currentController != null)
			{
				_currentController.Init();
			}
		}
	}

	public void ShowTopLetterBox(bool show)
	{
        _topLetterBox.enabled = show;
	}

	public void ShowBottomLetterBox(bool show)
	{
        _bottomLetterBox.enabled = show;
	}

	public void ShakeCamera()
    {
		_cameraShakeEffect.Play();
    }

	public void StopShakeCamera()
    {
		_cameraShakeEffect.Stop();
    }
}
