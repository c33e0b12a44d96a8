/// <summary>
/// Camera controllers GameCameraManager can switch between.
/// </summary>
public enum CameraTypeEnum
{
    Step = 0,
    FocusPlayer = 1,
    FollowPlayerYAxis = 2
}
