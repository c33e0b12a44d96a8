/*
 * Lamp item whose OnPlayer child holds its on/off state: EnableThing and DisableThing toggle that
 * child, and the saved state records whether it was active.
 */
using UnityEngine;

public class Lamp : InventoryRelatedThing
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void EnableFogging()
    {
    }

    public void DisableFogging()
    {
    }

    public override void EnableThing()
    {
        onPlayerTransform.gameObject.SetActive(true);
    }

    public override void DisableThing()
    {
        onPlayerTransform.gameObject.SetActive(false);
    }

    #region IRevertible implementation

    protected override int getDataSize()
    {
        return 1 + base.getDataSize();
    }

    public override void Save()
    {
        int size = base.getDataSize();
        if (_data == null)
            _data = new object[getDataSize()];

        // Stored in slot 5, after the five slots of InventoryRelatedThing.
        _data[size] = onPlayerTransform.gameObject.activeSelf;

        base.Save();
    }

    public override void Revert()
    {
        if (_data == null)
            return;

        int size = base.getDataSize();

        base.Revert();

        bool active = (bool)_data[size];
        // Applied after base.Revert, whose pickup or return step sets OnPlayer active or inactive,
        // so the saved lamp state wins.
        if (active)
            EnableThing();
        else
            DisableThing();
    }
    #endregion
}
