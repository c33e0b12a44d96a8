/// <summary>
/// When a ConditionalTrigger does its job.
/// </summary>
public enum TriggerEvent
{
    TriggerEnter = 0,
    TriggerExit = 1,
    StayAndButtonAPressed = 2
}
