/*
 * Saves and restores whether the object in ActivateObject's _gameObject is active, for
 * LevelLogic's revert. LevelLogic.instance gets this component in Start and loses it in OnDestroy,
 * and it calls Save and Revert in between.
 */
using UnityEngine;

public class ActivateObjectRevertible : ActivateObject, IRevertible {
	protected object[] _data;

	#region Methods

	void Start() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}
	
	public void Save() {
		// The one-slot array is created on the first Save and reused after that.
		if (_data == null) {
			_data = new object[1];
		}
		
		_data[0] = _gameObject.activeSelf;
	}
	
	public void Revert() {
		// Before any Save there is nothing to restore, so the object is left as it is.
		if (_data == null) {
			return;
		}
		
		_gameObject.SetActive((bool)_data[0]);
	}
	#endregion
}
