/*
 * Lazily created singleton that turns an InventoryType into a prefab instance or an icon name. The
 * instance getter reuses a scene object, or else loads Prefabs/InventoryFactory from Resources;
 * Awake maps ThingPrefabs by itemType, and the object survives scene loads. After any instance is
 * destroyed, the getter returns null for the rest of the run.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class InventoryFactory : MonoBehaviour
{
    [SerializeField]
    InventoryThing[] ThingPrefabs;

    private static InventoryFactory _instance;
    private List<InventoryThing> _buffer = new List<InventoryThing>();
    private Dictionary<InventoryType, InventoryThing> _thingPrefabDnry;

    private static bool applicationIsQuitting = false;

    public InventoryThing[] buffer
    {
    	// Returns a copy, so callers cannot change the internal list.
    	get { return _buffer.ToArray(); }
    }

    public static InventoryFactory instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                Debug.LogWarning("InventoryFactory '" +
                    " already destroyed on application quit." +
                    " Won't create again - returning null.");
                return null;
            }
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(InventoryFactory)) as InventoryFactory;
            }

            if (_instance == null)
            {
                Object obj = Resources.Load("Prefabs/InventoryFactory", typeof(InventoryFactory));
                _instance = Instantiate(obj) as InventoryFactory;
                _instance.name = "InventoryFactory";
            }
            return _instance;
        }
    }

    void Awake()
    {
    	_instance = this;
        // ToDictionary throws if two prefabs share an itemType.
        _thingPrefabDnry = ThingPrefabs.ToDictionary(x => x.itemType);
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public InventoryThing InstantiateThing(InventoryType itemType, Vector3 position)
    {
        if (itemType == InventoryType.Empty)
        {
            Debug.LogWarning("Incorrect itemType : Empty want to instantiate");
            return null;
        }
        InventoryThing prefab = GetPrefabByType(itemType);
        if (prefab == null)
            return null;
        // position is a value copy. Only its z is taken from the prefab, so the item keeps the
        // prefab's depth while x and y come from the caller.
        position.Set(position.x, position.y, prefab.transform.position.z);
        return Instantiate(prefab, position, Quaternion.identity) as InventoryThing;
    }

    public string GetIconSpriteName(InventoryType itemType)
    {
    	if (itemType == InventoryType.Empty)
    		return string.Empty;
    	InventoryThing prefab = GetPrefabByType(itemType);
    	if (prefab == null)
    		return string.Empty;
    	return prefab.GetIconSpriteName();
    } 

    public void ClearBuffer()
    {
    	_buffer.Clear();
    }

    private InventoryThing GetPrefabByType(InventoryType itemType)
    {
        InventoryThing res;
        // A missing key and a null prefab entry both log a warning and return null.
        if (!_thingPrefabDnry.TryGetValue(itemType, out res) || res == null)
        {
            Debug.LogWarning(string.Format("You should add {0} in ThingPrefabs", itemType.ToString()));
            return null;
        }
        return res;
    }

    void OnDestroy()
    {
        // From here on the instance getter returns null instead of finding or loading a new
        // factory.
        applicationIsQuitting = true;
    }
}
