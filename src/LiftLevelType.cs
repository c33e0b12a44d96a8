/// <summary>
/// How a lift behaves at one of its levels.
/// </summary>
public enum LiftLevelType
{
    Normal = 0,
    Skip = 1,
    Fall = 2,
    Blocked = 3,
    Break = 4
}
