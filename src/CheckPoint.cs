/*
 * Saves the level once a collider enters, then stays disabled until EnableCheckpoint re-arms it.
 */
using UnityEngine;
public class CheckPoint :BaseTrigger
{
    public AudioClip checkPointAudioclip;
    tk2dSprite CheckPointSprite;
    tk2dSpriteAnimator spriteAnimator;
    void Awake()
    {
        CheckPointSprite = gameObject.GetComponent<tk2dSprite>();
        spriteAnimator = transform.FindChild("AnimatedSprite").GetComponent<tk2dSpriteAnimator>();
    }

    protected override void TriggerEnter2D(Collider2D other)
    {
        // Disabling first turns triggerEnabled off before the save, shows the "item_save_on"
        // sprite and hides the animated sprite.
        DisableCheckpoint();

        UI_Manager.instance.uiMessageSystem.ShowExtinctionMessage(Language.Get("CHECKPOINT_INTER_MESSAGE"), transform.position);

        AudioSource.PlayClipAtPoint(checkPointAudioclip, transform.position);

        LevelLogic.instance.SaveCheckpoint();
    }
    public void EnableCheckpoint()
    {
        CheckPointSprite.SetSprite("item_save_off");
        triggerEnabled = true;
        spriteAnimator.renderer.enabled = true;
    }

    public void DisableCheckpoint()
    {
        CheckPointSprite.SetSprite("item_save_on");
        triggerEnabled = false;
        spriteAnimator.renderer.enabled = false;
    }
}
