/*
 * Base for items the player carries. Pickup swaps the ground sprite (Sprite2) for the OnPlayer
 * child and turns off the box collider, and returning to the level undoes this. It adds an
 * onPlayer flag to the saved state; on revert it re-applies pickup and hands the item back to the
 * player, or drops the item into the scene root.
 */
using UnityEngine;

public class InventoryRelatedThing : InventoryThing
{

    protected Transform cachedTransform;

    protected Transform beforePickupTransform;
    protected Transform onPlayerTransform;
    protected tk2dSprite spriteOnPlayer;

    protected bool onPlayer;

    protected override void Awake()
    {
        base.Awake();
        cachedTransform = transform;

        onPlayerTransform = cachedTransform.FindChild("OnPlayer");
        beforePickupTransform = cachedTransform.FindChild("Sprite2");
        spriteOnPlayer = onPlayerTransform.GetComponent<tk2dSprite>();
    }

    public virtual void process(PlayerControl player)
    {

    }

    #region Overrides

    public override void pickupThing()
    {
        base.pickupThing();

        onPlayer = true;

        beforePickupTransform.gameObject.SetActive(false);
        onPlayerTransform.gameObject.SetActive(true);

        cachedTransform.GetComponent<BoxCollider2D>().enabled = false;
    }

    public override void returnToLevel()
    {
        base.returnToLevel();

        onPlayer = false;

        beforePickupTransform.gameObject.SetActive(true);
        onPlayerTransform.gameObject.SetActive(false);

        cachedTransform.GetComponent<BoxCollider2D>().enabled = true;
    }

    public virtual void EnableThing()
    {

    }

    public virtual void DisableThing()
    {

    }

    #endregion

    #region IRevertible implementation
    
    protected override int getDataSize()
    {
        return 1 + base.getDataSize();
    }

    public override void Save()
    {
        // The flag goes at index base.getDataSize(), which is 4 here. Because getDataSize() is
        // virtual, the array is sized for the most derived class before base.Save fills slots 0 to
        // 3.
        int size = base.getDataSize();
        if (_data == null)
            _data = new object[getDataSize()];
        _data[size] = onPlayer;
        base.Save();
    }

    public override void Revert()
    {
        // already at initial state
        if (_data == null)
            return;

        int size = base.getDataSize();

        bool isOnPlayer = (bool)_data[size];
        // The base revert restores position, parent and active state first; pickup or return then
        // overrides the parent.
        base.Revert();
        if (isOnPlayer)
        {
            pickupThing();
            LevelLogic.instance.player.TakeThing(this);
        }
        else
        {
            returnToLevel();
            transform.parent = null;
        }
    }
    #endregion
}
