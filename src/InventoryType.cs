/// <summary>
/// Item kinds. Saved inventories store them as ints, so None (0) is an empty slot.
/// </summary>
public enum InventoryType
{
    None = 0,
    Empty = 1,
    JetPack = 2,
    Drill = 3,
    SuperJetPack = 4,
    Lamp = 5,
    BlueCard = 6,
    RedCard = 7,
    FixedBox = 8
}
