/*
 * Final dialog cutscene: when the player enters the trigger, control and the HUD are taken away,
 * and a nine-line localized dialog is built. StartDialog shows each line over the speaker's
 * transform in turn. After the last line, the object's animation plays and control and HUD are
 * returned. DialogMessage bundles one line's text, anchor transform and on-screen time.
 */
using System.Collections;
using UnityEngine;

internal class DialogMessage
{
    public DialogMessage(string message, Transform position, float duration)
    {
        Message = message;
        Position = position;
        Duration = duration;
    }

    public string Message { get; set; }
    public Transform Position { get; set; }
    public float Duration { get; set; }

    public void ShowMessage()
    {
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(Message, Position, Duration);
    }
}

public class FinalDialogCutscene : BaseTrigger
{
    [SerializeField] public Transform OpponentMessageTransform;

    private const string dialogKey = "LVL_FNL_DIALOG_";

    private DialogMessage[] cutsceneDialog;

    private tk2dSprite manSprite;

    /// <summary>
    /// Built on trigger rather than in Awake, so the player's message transform is read at that
    /// moment. Entries 2 and 3 sit over the player; the rest sit over OpponentMessageTransform.
    /// </summary>
    private DialogMessage[] buildDialog()
    {
        var dialog = new DialogMessage[9];
        dialog[0] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_1"), OpponentMessageTransform, 1f);
        dialog[1] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_2"), OpponentMessageTransform, 2f);
        dialog[2] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_3"), LevelLogic.instance.player.messageTargetTransform, 1);
        dialog[3] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_4"), LevelLogic.instance.player.messageTargetTransform, 2);
        dialog[4] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_5"), OpponentMessageTransform, 1.5f);
        dialog[5] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_6"), OpponentMessageTransform, 1f);
        dialog[6] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_7"), OpponentMessageTransform, 2f);
        dialog[7] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_8"), OpponentMessageTransform, 2f);
        dialog[8] = new DialogMessage(Language.Get("LVL_FNL_DIALOG_9"), OpponentMessageTransform, 2f);
        return dialog;
    }

    private void Awake()
    {
        manSprite = cachedTransform.FindChild("Man").GetComponent<tk2dSprite>();
    }

    private IEnumerator StartDialog()
    {
        for (var i = 0; i < cutsceneDialog.Length; i++)
        {
            cutsceneDialog[i].ShowMessage();
            // Each line waits its duration plus 1 s. The nine durations sum to 14.5 s, so the
            // dialog takes 23.5 s before the animation starts.
            yield return new WaitForSeconds(cutsceneDialog[i].Duration + 1);
        }
        animation.Play();
        LevelLogic.instance.player.Stun(false);
        UI_Manager.instance.uiHUD.ShowHUD(true);
    }

    protected override void TriggerEnter2D(Collider2D other)
    {
        // Only a collider tagged Player starts the dialog; others leave triggerEnabled set.
        if (!other.CompareTag("Player")) return;
        triggerEnabled = false;
        LevelLogic.instance.player.Stun(true);
        UI_Manager.instance.uiHUD.ShowHUD(false);
        cutsceneDialog = buildDialog();
        StartCoroutine("StartDialog");
    }

    void ChangeManSprite(string spriteName){
        manSprite.SetSprite(spriteName);
    }

 

}
