/// <summary>
/// Where MoveObjectTrigger moves its target: to a fixed position, by an offset from the target,
/// or by an offset from the entering collider.
/// </summary>
public enum MoveAction
{
    MoveToPosition = 0,
    RelativeMove = 1,
    RelativeMoveToCollider = 2
}
