/*
 * Base item component that registers itself with LevelLogic as an inventory thing and a revertible
 * object on Start and unregisters on destroy; it skips both when there is no LevelLogic. Save
 * records position, parent, active state and canPickup in slots 0 to 3, Revert restores them, and
 * subclasses add their own slots after these.
 */
using UnityEngine;

public class InventoryThing : MonoBehaviour, IRevertible 
{
    [SerializeField]
    protected InventoryType _itemType;
    [SerializeField]
    protected InventoryAttachPosition _attactPosition;
    public bool autoСollect;
    public bool unique;
    public bool relateToPlayer;
	
    protected object[] _data;

    public string pickupMessage = string.Empty;
    public bool canPickup = true;
    
    public InventoryType itemType
    {
        get { return _itemType; }
    }

    public InventoryAttachPosition attachPosition
    {
        get { return _attactPosition; }
    }

    protected virtual void Awake()
    {

    }

    private void Start()
    {
        RegisterInvetoryThing();
    }

    private void OnDestroy()
    {
        UnregisterInvetoryThing();
    }

    public virtual string GetIconSpriteName()
    {
        // Requires a tk2dSprite on the same object.
        return gameObject.GetComponent<tk2dSprite>().CurrentSprite.name;
    }

	private void RegisterInvetoryThing(){
		if (LevelLogic.instance != null) {
			LevelLogic.instance.AddInventoryThing (this);
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	private void UnregisterInvetoryThing(){
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RemoveInventoryThing(this);
			LevelLogic.instance.UnregisterRevertibleObject (this);
		}
	}
	
	public virtual void pickupThing(){
		
	}
	
	public virtual void returnToLevel(){
		
	}

    #region IRevertible implementation

    protected virtual int getDataSize()
    {
        return 4;
    }

    public virtual void Save()
    {
        // Allocated once, so later saves overwrite the same array; a subclass may already have
        // allocated it at a larger size.
        if (_data == null)
            _data = new object[getDataSize()];

        //save position
        _data[0] = transform.position;
        //save parent
        _data[1] = transform.parent;
        //save active 
        _data[2] = gameObject.activeSelf;
        //save pickup state
        _data[3] = canPickup;
    }

    public virtual void Revert()
    {
        // If nothing has been saved yet, there is no checkpoint to return to, so the object is
        // left as it is.
        if (_data == null)
            return;

        bool prevpick = (bool)_data[3];

        if (prevpick != canPickup && prevpick == true)
            transform.parent = null;
        
        canPickup = prevpick;

        // Position is set before the parent. Assigning Transform.parent keeps the world position,
        // so the saved position survives.
        transform.position = (Vector3)_data[0];
        transform.parent = (Transform)_data[1];
        gameObject.SetActive((bool)_data[2]);
    }
    #endregion
}
