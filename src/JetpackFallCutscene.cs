/*
 * When the player enters the trigger, removes the first plain jetpack from the inventory, or else
 * the first super jetpack, shows a lost-jetpack message, and drops a child sprite showing that
 * jetpack from the player's position. JetpackExplosion plays a hit animation on the assigned
 * animator.
 */
using Holoville.HOTween;
using UnityEngine;

public class JetpackFallCutscene : BaseTrigger {
    [SerializeField] tk2dSpriteAnimator spriteAnimator;

    private Transform _jetpackTransform;
    private tk2dSprite _jetpackSprite;

    void Start() {
        _jetpackTransform = transform.FindChild("JetpackSprite");
        _jetpackSprite = _jetpackTransform.GetComponent<tk2dSprite>();
    }

    protected override void TriggerEnter2D(Collider2D other) {
        if (!other.CompareTag("Player")) return;

        string jetpackSpriteName = "item_jetpack_on";
        // A negative index means the item is absent; a plain jetpack is used before a super one,
        // and the sprite name changes only on that fallback.
        int indexJetpack = LevelLogic.instance.player.ItemTypeFirstIndex(InventoryType.JetPack);
        if(indexJetpack < 0) {
            indexJetpack = LevelLogic.instance.player.ItemTypeFirstIndex(InventoryType.SuperJetPack);
            jetpackSpriteName = "item_super_jetpack_on";
        }
        // With neither jetpack nothing happens, and a later entry checks again.
        if(indexJetpack < 0) return;

        LevelLogic.instance.player.HardRemoveThing(indexJetpack);
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(
            Language.Get("LVL4_JETPACK_LOST"), LevelLogic.instance.player.messageTargetTransform, 2f);

        Vector3 pos = LevelLogic.instance.player.transform.position;

        _jetpackTransform.gameObject.SetActive(true);
        _jetpackTransform.position = pos;
        _jetpackSprite.SetSprite(jetpackSpriteName);

        // Falls 13 world units in 1 s, accelerating like a drop.
        HOTween.To(_jetpackTransform, 1f, new TweenParms().
            Prop("position", new Vector3(pos.x, pos.y - 13f, pos.z)).
            Ease(EaseType.EaseInQuad));
    }

    public void JetpackExplosion() {
        spriteAnimator.Play("Bullet_hit");
    }
}
