/*
 * One-shot spider cutscene: any collider entering plays this object's animation and clears
 * triggerEnabled. Public helpers start the spider run animation, stun or release the player while
 * hiding or showing the HUD, and show a localized message for 4 s.
 */
using UnityEngine;
using Color = UnityEngine.Color;

public class CutsceneSpider : BaseTrigger
{
    [SerializeField] private tk2dSpriteAnimator spriteAnimator;
    private CrackTile tile;

    protected override void TriggerEnter2D(Collider2D other)
    {
  
        animation.Play();
        triggerEnabled = false;
    }


    public void SpiderRun()
    {
        spriteAnimator.Play("Spider_run");
    }

    void StunPlayer()
    {
        UI_Manager.instance.uiHUD.ShowHUD(false);
        LevelLogic.instance.player.Stun(true);
    }

    public void UnStunPlayer()
    {
        UI_Manager.instance.uiHUD.ShowHUD(true);
        LevelLogic.instance.player.Stun(false);
    }

    public void ShowMessage()
    {
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(
            Language.Get("LVL2_SPIDER_RUN_MESSAGE"), LevelLogic.instance.player.messageTargetTransform, 4f);
    }


    
}
