/*
 * Do activates or deactivates the serialized GameObject according to _activate.
 */
using UnityEngine;

public class ActivateObject : MonoBehaviour {

    [SerializeField]
    protected GameObject _gameObject;

    [SerializeField]
    protected bool _activate;

    public void Do()
    {
		_gameObject.SetActive(_activate);     
    }	
}
