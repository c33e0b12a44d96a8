/*
 * Tile that breaks when its trigger is entered, hiding its mesh, playing a random crack sound at
 * its position and activating its particle object. It registers with LevelLogic so Save and Revert
 * can snapshot and restore whether it is broken. With OptimizedCracks on, the component stays
 * disabled while off screen, and a disabled tile ignores trigger entries.
 */
using UnityEngine;

public class CrackTile : BaseTrigger,IRevertible {
    #region Inspector Variables

    [SerializeField] private AudioClip[] crackClips;
    [SerializeField] private GameObject crackParticles;
    #endregion
    #region Private Variables

    MeshRenderer meshRenderer;

    #endregion
    #region mono Functions

    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void OnBecameVisible()
    {
        if (LevelLogic.instance != null && LevelLogic.instance.OptimizedCracks)
        {
            enabled = true;
        }
    }

    void OnBecameInvisible()
    {
        if (LevelLogic.instance != null && LevelLogic.instance.OptimizedCracks)
        {
            enabled = false;
        }
    }

    void Start()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);

            if (LevelLogic.instance.OptimizedCracks)
            {
                enabled = false;
            }
        }
    }   

    void OnDestroy()
    {
       

        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);       
        }
    }

  

    /// <summary>
    /// Snapshot from Save holding the trigger flag and mesh visibility. It is null until the first
    /// Save, so Revert does nothing before then.
    /// </summary>
    object[] _data;

    /// <summary>
    /// Full reset to the unbroken look, including deactivating the particles, which Revert leaves
    /// as they are.
    /// </summary>
    public void Restore()
    {
        triggerEnabled = true;
        meshRenderer.enabled = true;
        crackParticles.SetActive(false);
    }

    #endregion
    protected override void TriggerEnter2D(Collider2D other)
    {
        if (enabled)
        {           
            DoCrack();
        }
    }

    public void Save()
    {
        _data = new object[2];
        _data[0] = triggerEnabled;
        _data[1] = meshRenderer.enabled;
    }

    public void Revert()
    {
        if (_data == null)
        {
            return;
        }

        triggerEnabled = (bool)_data[0];
        meshRenderer.enabled = (bool)_data[1];
    }

    public void DoCrack()
    {
        triggerEnabled = false;
        meshRenderer.enabled = false;
        AudioSource.PlayClipAtPoint(crackClips[Random.Range(0, crackClips.Length)], transform.position, Random.Range(0.65f, 1f));
        crackParticles.SetActive(true);
    }
}
