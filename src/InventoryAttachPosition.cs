/// <summary>
/// Side of the inventory an item fills from: the left from the first slot, the right from the
/// last.
/// </summary>
public enum InventoryAttachPosition
{
    LeftSide = 0,
    RightSide = 1
}
