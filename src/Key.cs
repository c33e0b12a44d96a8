/// <summary>
/// Key item whose sprite animation resets to frame 0 and stops when picked up and plays again once
/// back in the level; Revert reapplies whichever state canPickup calls for.
/// </summary>
public class Key : InventoryThing {

	public const int KEY_TYPES_COUNT = 5;

    private tk2dSpriteAnimator _animator;

    protected override void Awake() {
		_animator = GetComponent<tk2dSpriteAnimator>();	
	}

	public override void pickupThing() {
		base.pickupThing();
		_animator.SetFrame (0);
		_animator.Stop ();
	}
	
	public override void returnToLevel() {
		base.returnToLevel();
		_animator.SetFrame (0);
		_animator.Play ();
	}

    public override void Revert() {
        base.Revert();

        if (canPickup) returnToLevel();
        else pickupThing();
    }
}
