/// <summary>
/// How PlayClipAction plays its clip: as the background music, or once over it.
/// </summary>
public enum PlayType
{
    Normal = 0,
    OneShot = 1
}
