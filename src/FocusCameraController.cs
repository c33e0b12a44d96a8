/*
 * Keeps the camera at a fixed offset from the GameCameraManager target, clamped inside the level
 * bounds. Each frame it also applies the target chunk's background color and letterbox settings.
 */
using UnityEngine;

public class FocusCameraController : BaseCameraController
{
	private Vector2 _delta;

	public override void Init()
	{
		if (GameCameraManager.instance.Target == null)
		{
			return;
		}

		Vector3 targetPosition = GameCameraManager.instance.Target.position;
		// The offset is taken at Init, so the camera keeps the framing it had when the target or
		// controller was set.
		_delta = targetPosition-cachedTransform.position;
	}

	private void Update()
	{
		if (GameCameraManager.instance.Target == null) return;

		Vector3 targetPosition = GameCameraManager.instance.Target.position;
		// Margins of 16 and 8 keep the camera centre that far inside the bounds. For example,
		// bounds x from 0 to 100 allow x from 16 to 84.
		float newX = Mathf.Clamp(targetPosition.x - _delta.x, LevelLogic.instance.LevelBounds.min.x + 16, LevelLogic.instance.LevelBounds.max.x - 16);
		float newY = Mathf.Clamp(targetPosition.y - _delta.y, LevelLogic.instance.LevelBounds.min.y + 8, LevelLogic.instance.LevelBounds.max.y - 8) ;

		this.cachedTransform.position = new Vector3(newX, newY, cachedTransform.position.z);

		GameChunk chunk = LevelLogic.instance.GetCurrentChunk(targetPosition);
		Camera.main.backgroundColor = chunk.solidColor;
		GameCameraManager.instance.ShowTopLetterBox(chunk.ShowTopLetterBox);
		GameCameraManager.instance.ShowBottomLetterBox(chunk.ShowBottomLetterBox);
	}
}
