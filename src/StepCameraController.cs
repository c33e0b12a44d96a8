/*
 * Moves the camera to the position of whichever level chunk contains the camera target. It also
 * applies that chunk's background color and letterbox settings each frame. Init applies the same
 * chunk settings for the camera's own position.
 */
using UnityEngine;

public class StepCameraController : BaseCameraController
{
    public override void Init()
    {
        var chunk = LevelLogic.instance.GetCurrentChunk(cachedTransform.position);
        Camera.main.backgroundColor = chunk.solidColor;
        GameCameraManager.instance.ShowTopLetterBox(chunk.ShowTopLetterBox);
        GameCameraManager.instance.ShowBottomLetterBox(chunk.ShowBottomLetterBox);
    }

    void Update()
    {
        if (GameCameraManager.instance.Target == null)
            return;

        var position = GameCameraManager.instance.Target.position;
        var chunk = LevelLogic.instance.GetCurrentChunk(position);
        
        // The camera keeps its own z and snaps to the chunk's x and y instead of following the
        // target smoothly.
        cachedTransform.position = new Vector3(chunk.transform.position.x, chunk.transform.position.y, cachedTransform.position.z);
        Camera.main.backgroundColor = chunk.solidColor;
        GameCameraManager.instance.ShowTopLetterBox(chunk.ShowTopLetterBox);
        GameCameraManager.instance.ShowBottomLetterBox(chunk.ShowBottomLetterBox);
    }

}
