/*
 * Block that crumbles through four sprite stages as DoDrill is called. On the final stage it hides
 * its sprite, disables its collider, plays a random crack sound and turns on both particle
 * objects. The stage index is its only saved state: Save stores it and Revert restores the sprite
 * for it. StepCrack derives from it and drives the same stages on a timer.
 */
using UnityEngine;

public class DrillCrack : MonoBehaviour ,IRevertible {
   
    #region Inspector Variables

    [SerializeField] protected AudioClip[] crackClips;
    [SerializeField] protected GameObject crackParticlesUp;
    [SerializeField] protected GameObject crackParticlesDown;
    #endregion

    #region private variables
    /// <summary>
    /// Stage sprites shared by all instances; stateInx indexes into them, and a value equal to
    /// Length means fully destroyed.
    /// </summary>
    protected static string[] destruction = new[] { "block_beton_0", "block_beton_1", "block_beton_2", "block_beton_3" };

    protected int stateInx;

    protected tk2dSprite _crackSprite;

    protected virtual void Awake()
    {
        _crackSprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
        _crackSprite.SetSprite(destruction[stateInx]);
    }

    protected virtual void Start()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);           
        }
    }

    protected virtual void OnDestroy()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);           
        }
    }
    #endregion
    public virtual void DoDrill()
    {
        DestroyTile();
    }

    protected void DestroyTile()
    {
        // For example, from stage 2 a call shows stage 3. From stage 3 it reaches 4, which takes
        // the destroyed branch, and so does every further call.
        stateInx++;
        if (stateInx < destruction.Length)
        {
            _crackSprite.SetSprite(destruction[stateInx]);
        }
        else
        {
            _crackSprite.renderer.enabled = false;
            collider2D.enabled = false;

            audio.PlayOneShot(crackClips[Random.Range(0, crackClips.Length)], Random.Range(0.5f, 1f));

            crackParticlesDown.SetActive(true);
            crackParticlesUp.SetActive(true);
        }

        if (!crackParticlesUp.activeSelf)
        {
            crackParticlesUp.SetActive(true);
        }
    }


    protected object[] _data;

    public virtual void Save()
    {
        _data = new object[1];
        _data[0] = stateInx;
    }

    public virtual void Revert()
    {
        if (_data == null)
        {
            return;
        }

        // Only a saved stage below Length re-enables sprite and collider; a saved value of 4 or
        // more leaves them as they are.
        stateInx = (int)_data[0];

        if (stateInx < destruction.Length)
        {
            _crackSprite.renderer.enabled = true;
            collider2D.enabled = true;
            _crackSprite.SetSprite(destruction[stateInx]);
        }
    }
}
