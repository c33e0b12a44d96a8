/*
 * Plays a legacy animation clip as a cutscene through the IEPlay coroutine, which watches the clip
 * and pins its time to the end when it finishes. Save records the clip time and whether it is
 * playing. Unless _revertible is off, Revert stops, samples that time and resumes if needed.
 * Helper methods stun the player, show localized messages and run entries of the actions array by
 * index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
public class Cutscene : CacheBehaviour,IRevertible  {
    public Action[] actions;    
    private Animation _animation;   
    [SerializeField]private bool _revertible = true;    
    
    private void Awake() {
        _animation = cachedTransform.GetComponent<Animation>();        
    }    
    
    public void Play() {
        if (IsPlaying()) {          
            Stop();
        }
        // Started by name so that Stop can cancel it with StopCoroutine("IEPlay").
        StartCoroutine("IEPlay");        
    }

    /// <summary>
    /// Unlike Play, this does not stop a running IEPlay first; Revert calls Stop before it.
    /// </summary>
    public void PlayFromTime(float startTime) {
        _animation[_animation.clip.name].time = startTime;
        StartCoroutine("IEPlay");        
    }
    
    public void Stop() {
        StopCoroutine("IEPlay");
        _animation.Stop();
    }
    
    /// <summary>
    /// An index outside actions throws.
    /// </summary>
    public void DoAction(int index) {
        actions[index].Do();
    }

    public bool IsPlaying() {
        return _animation.isPlaying;
    }

    
    void Start()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }

    void OnDestroy()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);           
        }
    }

    object[] _data;

    public void Save()
    {
        if (!_revertible)
        {
            return;
        }
        _data = new object[2];
        _data[0] = _animation[_animation.clip.name].time;
        _data[1] = _animation.isPlaying;
    }

    public void Revert()
    {
        if (!_revertible || _data == null)
        {
            return;
        }

        Stop();
        // Samples the saved time and, if the clip was playing, plays on from it.
        gameObject.SampleAnimation(_animation.clip, (float)_data[0]);
        if ((bool)_data[1])
        {
            PlayFromTime((float)_data[0]);
        }
    }

    IEnumerator IEPlay() {
        _animation.Play();
        while (_animation.isPlaying) {
            yield return null;  
        }
        OnCutsceneComplete();
    }


    /// <summary>
    /// Pinning the time to the clip length after it ends means a later Save records the end time.
    /// </summary>
    private void OnCutsceneComplete() {
        var animationState = _animation[_animation.clip.name];
        animationState.time = animationState.length;
    }

    protected void StunPlayer() {
        LevelLogic.instance.player.Stun(true);
        LevelLogic.instance.player.rigidbody2D.isKinematic = true;
        UI_Manager.instance.uiHUD.ShowHUD(false);
    }

    protected void UnStunPlayer() {       
        LevelLogic.instance.player.Stun(false);
        LevelLogic.instance.player.rigidbody2D.isKinematic = false;
        UI_Manager.instance.uiHUD.ShowHUD(true);
    }

    public void ShowMessage(string messageKey) {
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(Language.Get(messageKey), LevelLogic.instance.player.messageTargetTransform, 4f);
    }
}
