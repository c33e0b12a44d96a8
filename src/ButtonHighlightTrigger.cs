/*
 * Highlights a HUD button while something is in this trigger and conditionIsTrue holds, and clears
 * the highlight on exit. The base condition is always false, so only subclasses that override it
 * ever light the button.
 */
using UnityEngine;

public class ButtonHighlightTrigger : BaseTrigger
{
    [SerializeField]
    private UI_HUD.HUDButtonTypeEnum buttonType = UI_HUD.HUDButtonTypeEnum.ButtonA;
    private UI_HighlightButton _button;

    /// <summary>
    /// Looked up lazily and cached once found; while the HUD has no such button, each access
    /// retries and callers skip work on null.
    /// </summary>
    UI_HighlightButton button { get { 
            if(_button == null)
            {
                _button = UI_Manager.instance.uiHUD.GetHUDButton(buttonType);
            }
            return _button;
        }}

	void Awake () {
		
	}

    public virtual bool conditionIsTrue() { return false; }
    protected override void TriggerEnter2D(Collider2D other)
    {
        if(conditionIsTrue() && button != null && !button.HighlightEnabled)
		{
			button.EnableHighlight();
        }
    }

    protected override void TriggerExit2D(Collider2D other)
    {
        if (button != null && button.HighlightEnabled)
        {
			button.DisableHighlight();
        }
    }

    /// <summary>
    /// Re-evaluated on every update while inside, so the highlight follows condition changes
    /// without re-entering.
    /// </summary>
    protected override void UpdateTriggered2D(Collider2D other)
    {
        UpdateHighlight();
    }

    public void UpdateHighlight()
    {
        if (button == null)
        {
            return;
        }
        if(conditionIsTrue())
        {
            if(!button.HighlightEnabled)
            {
				button.EnableHighlight();
            }
        }
        else
        {
	        if (button.HighlightEnabled)
	        {
				button.DisableHighlight();
	        }
        }
    }

}
