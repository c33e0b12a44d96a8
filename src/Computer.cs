/*
 * Runs a list of actions once, when button A is clicked while a collider is in its trigger area
 * and the trigger's conditions all hold. After that the computer switches to its off sprite and
 * stays off until it is enabled again or reverted. Save and Revert store and restore only whether
 * the trigger is enabled, and LevelLogic knows about it only while the component is enabled.
 */
using UnityEngine;

public class Computer : ButtonHighlightTrigger, IRevertible 
{
    private const string ComputerOnSpriteName = "comp_on";
    private const string ComputerOffSpriteName = "comp_off";
    
    [SerializeField] private Condition[] _condtions;
    [SerializeField] private Action[] _actions;

    private tk2dSprite _sprite;
    private AudioSource _audioSource;
    private object[] _data;

    void Awake()
    {
        _sprite = cachedTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        if (LevelLogic.instance != null)
            LevelLogic.instance.RegisterRevertibleObject(this);
    }

    void OnDisable()
    {
        if (LevelLogic.instance != null)
            LevelLogic.instance.UnregisterRevertibleObject(this);
    }

    public void Save()
    {
        // The array is made on the first Save and reused after that. Slot 0 holds the enabled
        // flag.
        if( _data == null)
            _data = new object[1];
        _data[0] = triggerEnabled;
    }

    public void Revert()
    {
        // If Revert is called before any Save, the computer stays as it is.
        if( _data == null )
            return;

        if ((bool) _data[0])
            EnableComputer();
        else
            DisableComputer();
    }

    protected override void UpdateTriggered2D(Collider2D other)
    {
        base.UpdateTriggered2D(other);

        if (UI_Manager.instance.uiHUD.ButtonAClicked() && conditionIsTrue())
        {
            foreach (var action in _actions)
                action.Do();

            _audioSource.Play();
            // This turns triggerEnabled off, so conditionIsTrue fails on later frames and the
            // actions can't repeat while the button is still being used.
            DisableComputer();
        }
    }

    public override bool conditionIsTrue()
    {
        // With an empty _condtions array, the result is just triggerEnabled. Because &&
        // short-circuits, once the result is false the remaining conditions are not evaluated.
        var isTrue = triggerEnabled;
        foreach (var c in _condtions)
            isTrue = isTrue && c.Do();

        return isTrue;
    }

    public void EnableComputer()
    {
        _sprite.SetSprite(ComputerOnSpriteName);
        triggerEnabled = true;
    }

    public void DisableComputer()
    {
        _sprite.SetSprite(ComputerOffSpriteName);
        triggerEnabled = false;
    }
}
