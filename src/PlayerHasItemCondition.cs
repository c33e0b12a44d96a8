/*
 * True while the player carries at least one item of thingType.
 */
using UnityEngine;

public class PlayerHasItemCondition : BaseCondition
{
	public InventoryType thingType;

    public override bool IsTrue()
    {
        return LevelLogic.instance.player.ItemTypeFirstIndex(thingType) >= 0;
    }
}
