/*
 * Follows the target horizontally at the offset taken in Init, and vertically only once the target
 * leaves a dead zone of border units. Both moves use SmoothDamp, and y is then clamped inside the
 * level bounds. Each frame it also applies the current chunk's color and letterboxes, and it does
 * nothing while timeScale is zero.
 */
using UnityEngine;

public class FollowPlayerYAxisCameraController : BaseCameraController
{
	private Vector2 _delta;
	public float MoveSpeed;
	public float border = 5f;
	public float speed = 5f;
	public float speed2 = 5f;

	public override void Init()
	{
		if (GameCameraManager.instance.Target == null)
		{
			return;
		}
		
		Vector3 targetPosition = GameCameraManager.instance.Target.position;
		_delta = targetPosition-cachedTransform.position;
	}

	private void Update()
	{
		if (GameCameraManager.instance.Target == null ||
		    Time.timeScale == 0) return;

		Vector3 targetPosition = GameCameraManager.instance.Target.position;
		GameChunk chunk = LevelLogic.instance.GetCurrentChunk(targetPosition);
		Camera.main.backgroundColor = chunk.solidColor;
		GameCameraManager.instance.ShowTopLetterBox(chunk.ShowTopLetterBox);
		GameCameraManager.instance.ShowBottomLetterBox(chunk.ShowBottomLetterBox);

		// Both velocity vectors are reset every frame, so each SmoothDamp call starts from rest
		// and carries no momentum between frames.
		Vector3 velocity = Vector3.zero;

		Vector3 velocityX = Vector3.zero;
		
		Vector3 posXY = new Vector3(cachedTransform.position.x, targetPosition.y, cachedTransform.position.z);

		// Update camera position
		cachedTransform.position = Vector3.SmoothDamp(cachedTransform.position, new Vector3(targetPosition.x - _delta.x, cachedTransform.position.y, cachedTransform.position.z), ref velocityX, speed2);

		// For example, with border 5 and the target at y 10, the camera stays still anywhere
		// between y 5 and 15.
		if (cachedTransform.position.y > targetPosition.y + border || cachedTransform.position.y < targetPosition.y - border) {
			cachedTransform.position = Vector3.SmoothDamp(cachedTransform.position, posXY, ref velocity, speed);
		}

		// Only y is clamped here; x is not kept inside the level bounds.
		float newY = Mathf.Clamp(cachedTransform.position.y, LevelLogic.instance.LevelBounds.min.y + 8, LevelLogic.instance.LevelBounds.max.y - 8) ;
		cachedTransform.position = new Vector3(cachedTransform.position.x, newY, cachedTransform.position.z);
	}
		
}
