/*
 * Crumbling step: the first player contact runs all destruction stages on a timer, then disables
 * the separate tile collider. Revert restores the saved stage and resumes crumbling if it had
 * begun.
 */
using System.Collections;
using UnityEngine;

public class StepCrack : DrillCrack
{
    protected float[] durations = new[]{ 0.2f, 0.2f, 0.1f, 0.15f};

    protected Collider2D _tileCollider;

    private bool _cracked;

    protected override void Awake()
    {
        base.Awake();
        _tileCollider = transform.FindChild("Collider").GetComponent<BoxCollider2D>();
    }

    public override void DoDrill()
    {
        StartCoroutine(IEDoDrill(durations));        
    }
    
    public override void Revert()
    {
        base.Revert();
        StopAllCoroutines();

        if (stateInx < destruction.Length)
        {
            _tileCollider.enabled = true;
        }
        
        // A saved stage of 0 re-arms the player trigger; any later stage restarts the timer from
        // that stage.
        if (stateInx > 0)
        {
            StartCoroutine(IEDoDrill(durations));
        }
        else
        {
            _cracked = false;
        }
    }

    private IEnumerator IEDoDrill(float[] durations)
    {
        while (stateInx < destruction.Length)
        {
            // durations[i] is the wait before leaving stage i, so durations needs one entry per
            // stage. From stage 0, the block falls apart in 0.2 + 0.2 + 0.1 + 0.15 = 0.65 s.
            yield return new WaitForSeconds(durations[stateInx]);
            DestroyTile();           
        }
        _tileCollider.enabled = false;
    }   

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!_cracked && other.CompareTag("Player"))
        {
            _cracked = true;
            DoDrill();
        }
    }
}
