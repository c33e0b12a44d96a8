/*
 * Lets a physics object return to its last checkpoint. It registers with the level's revert list
 * while alive. Save snapshots its position, parent and kinematic flag, and Revert restores them.
 */
using UnityEngine;

public class PhysicObject : CacheBehaviour, IRevertible
{
    private object[] _data;

    private void Start()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }

    private void OnDestroy()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);
        }
    }

    public void Save()
    {
        // Slot 0 holds the position, slot 1 the parent and slot 2 the kinematic flag; Revert
        // unboxes them by the same indices.
        _data = new object[3];
        _data[0] = cachedTransform.position;
        _data[1] = cachedTransform.parent;
        _data[2] = cachedRigidbody2D.isKinematic;
    }

    public void Revert()
    {
        // Before the first checkpoint there is nothing to restore, so Revert does nothing.
        if (_data == null)
        {
            return;
        }

        cachedTransform.position = (Vector3)_data[0];
        cachedTransform.parent = (Transform)_data[1];
        cachedRigidbody2D.isKinematic = (bool)_data[2];
    }
}
