/*
 * Jetpack item that stops its idle Animation when picked up and restarts it when returned. It also
 * saves and restores its localScale in the slot after InventoryRelatedThing's data.
 */
using UnityEngine;

public class Jetpack : InventoryRelatedThing
{
	public override void pickupThing () {
		base.pickupThing ();
		
		cachedTransform.GetComponent<Animation>().enabled = false;
		if (animation != null)
			animation.Stop();
	}
	
	public override void returnToLevel () {
		base.returnToLevel ();
		
		cachedTransform.GetComponent<Animation>().enabled = true;
		if (animation != null)
			animation.Play();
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

        //save localScale
        _data[size] = transform.localScale;

        base.Save();
    }

    public override void Revert()
    {
        if (_data == null)
            return;
        int size = base.getDataSize(); 

        base.Revert();

        // Scale is applied after base.Revert, so it overrides any change made by the pickup or
        // return steps.
        transform.localScale = (Vector3)_data[size];
    }    
    #endregion
}
