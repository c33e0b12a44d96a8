/*
 * Final spider cutscene driven by this object's animation, started once by any collider entering
 * the trigger. SpiderRun puts the spider into its run state with a roar and attaches the stunned,
 * kinematic, flipped player to the AnimatedSprite1 child. BulletHit plays a hit animation and
 * deals bullet damage, and SpiderDie removes both bullet sprites and returns the player and HUD.
 */
using UnityEngine;

public class FinalSpiderPlayerCutscene : BaseTrigger
{
    [SerializeField] private SpiderControl spider;
    [SerializeField] private tk2dSpriteAnimator[] spriteBulletAnimator;
    [SerializeField] private AudioClip bulletSound;
    
    private Transform playerTarget;
    
    private void Awake()
    {
        playerTarget = cachedTransform.FindChild("AnimatedSprite1");
    }
    
    protected override void TriggerEnter2D(Collider2D other)
    {
        animation.Play();
        triggerEnabled = false;
    }

    public void SpiderRun()
    {
        spider.State = SpiderControl.SpiderStateEnum.Run;
        spider.SpiderRoar();        
        LevelLogic.instance.player.Stun(true);
        LevelLogic.instance.player.rigidbody2D.isKinematic = true;
        LevelLogic.instance.player.Flip();
        LevelLogic.instance.player.state = PlayerControl.playerState.Run;
        LevelLogic.instance.player.cachedTransform.parent = playerTarget;
        LevelLogic.instance.player.cachedTransform.localPosition = Vector3.zero;
        UI_Manager.instance.uiHUD.ShowHUD(false);
    }

    void BulletStart()
    {
        SoundManager.instance.backgroundAudio.PlayOneShot(bulletSound);
    }

    /// <summary>
    /// bulletId indexes spriteBulletAnimator. Each call deals 1 damage, so a spider with life 1
    /// starts dying on the first hit.
    /// </summary>
    void BulletHit(int bulletId)
    {
        spriteBulletAnimator[bulletId].Play("Bullet_hit");
        spider.ReceiveDamage(SpiderControl.DamageTypeEnum.Bullet, 1);
    }

    public void SpiderDie()
    {
        Destroy(transform.FindChild("BulletAnimatedSprite").gameObject);
        Destroy(transform.FindChild("BulletAnimatedSprite2").gameObject);
        UI_Manager.instance.uiHUD.ShowHUD(true);
        LevelLogic.instance.player.Stun(false);
        LevelLogic.instance.player.rigidbody2D.isKinematic = false;
        // Unparenting keeps the player at the world position where the animation left it.
        LevelLogic.instance.player.cachedTransform.parent = null;
        
    }

    public void ShowMessage()
    {
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(Language.Get("LVL_FNL_SPIDER_RUN"), LevelLogic.instance.player.messageTargetTransform, 4f);
    }

}
