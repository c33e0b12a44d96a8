/*
 * Drives a pressure button from 2D trigger contacts. The first body entering switches the sprite
 * on and runs the serialized actions, and the last body leaving switches it off and runs the up
 * actions. With _oneClick set, the sprite still toggles, but no actions run once _clicked is true.
 */
using UnityEngine;

public class Button : BaseTrigger {

    [SerializeField]
    Action[] _onClick;

    [SerializeField]
    Action[] _onUp;

    [SerializeField]
    Action[] _onDown;

    [SerializeField]
    bool _oneClick;
    /// <summary>
    /// Set after an action batch runs, or while something stays on a button that has down actions;
    /// it is only read when _oneClick is on.
    /// </summary>
    bool _clicked;

    tk2dSprite _sprite;

    void Awake()
    {
        _sprite = cachedTransform.FindChild("ButtonSprite").GetComponent<tk2dSprite>();
    }

    protected override void TriggerFirstEnter2D(Collider2D other)
    {
        _sprite.SetSprite("item_button_on");

        if (_oneClick && _clicked)
        {
            return;
        }

        if (_onClick.Length > 0)
        {
            // Down actions run before click actions on each press.
            foreach (var action in _onDown)
            {
                action.Do();
            }

            foreach (var action in _onClick)
            {
                action.Do();
            }

            _clicked = true;
        }
    }

    protected override void TriggerLastExit2D(Collider2D other)
    {
        _sprite.SetSprite("item_button_off");

        if (_oneClick && _clicked)
        {
            return;
        }

        if (_onUp.Length > 0)
        {
            foreach (var action in _onUp)
            {
                action.Do();
            }

            _clicked = true;
        }
    }

    protected override void FixedUpdateTriggered2D(Collider2D other)
    {
        if (_oneClick && _clicked)
        {
            return;
        }

        if (_onDown.Length > 0)
        {
            _clicked = true;
        }
    }
}
