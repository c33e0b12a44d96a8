/*
 * A cocoon that, on its first trigger contact, switches to its explored sprite, plays a sound,
 * spawns a particle prefab and turns its trigger off. It registers with LevelLogic as a revertible
 * object, so the level can snapshot the sprite and trigger state with Save and roll back to that
 * snapshot with Revert.
 */
using UnityEngine;

public class Cocoon : BaseTrigger, IRevertible
{
    const string DEFAULT_SPRITE_NAME = "cocoon_0";
    const string EXPLORE_SPRITE_NAME = "cocoon_1";

    [SerializeField]
    ParticleSystem _exploreParticlePrefab;

    tk2dSprite _sprite;
    AudioSource _audioSource;

    object[] _data;

    private void Awake()
    {
        _sprite = cachedTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
    }

    private void Start()
    {
        // Registration is skipped when no LevelLogic instance exists.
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

    protected override void TriggerFirstEnter2D(Collider2D other)
    {
        DoExplore();
    }

    #region IRevertible implementation

    public void Save()
    {
        if (_data == null)
        {
            _data = new object[2];
        }

        _data[0] = _sprite.spriteId;
        _data[1] = triggerEnabled;
    }

    public void Revert()
    {
        // A Revert before any Save leaves the cocoon as it is.
        if (_data == null)
        {
            return;
        }

        _sprite.SetSprite((int)_data[0]);
        triggerEnabled = (bool)_data[1];
    }

    #endregion

    public void DoExplore()
    {
        _sprite.SetSprite(EXPLORE_SPRITE_NAME);
        _audioSource.Play();
        Instantiate(_exploreParticlePrefab, cachedTransform.position, _exploreParticlePrefab.transform.rotation);
        // With the trigger off, later contacts cannot explore it again until a Revert restores the
        // saved flag.
        triggerEnabled = false;
    }
}
