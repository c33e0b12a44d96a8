/// <summary>
/// Kind of in-level message shown by MessageAction and MessageTrigger.
/// </summary>
public enum GameMessageType
{
    SaidByPlayer = 0,
    ShowAtPosition = 1,
    LevelStoneCount = 2
}
