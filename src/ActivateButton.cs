/*
 * Shows or hides the HUD button picked by buttonType each time Do is called. On show, the button's
 * highlight is turned on or off to match _highlight.
 */
using UnityEngine;

public class ActivateButton : CacheBehaviour
{
    [SerializeField] private UI_HUD.HUDButtonTypeEnum buttonType;
    [SerializeField] private bool _highlight = false;
    [SerializeField] private bool _activate = true;

    public void Do()
    {
        UI_HighlightButton hudButton = UI_Manager.instance.uiHUD.GetHUDButton(this.buttonType);
        if (this._activate)
        {
            hudButton.Show();
            if (this._highlight)
                hudButton.EnableHighlight();
            else
                hudButton.DisableHighlight();
        }
        else
        {
            hudButton.Hide();
        }
    }

}
