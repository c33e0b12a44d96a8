/*
 * While a filtered collider is inside, checks every frame for a HUD button A click. On a click it
 * destroys the child named AnimatedSprite, starts an alpha animation on the text of the TextMesh
 * child and disables its cached collider, so physics contacts stop.
 */
using UnityEngine;

public class HideLiftArrowScript : BaseTrigger {
	
	protected override void UpdateTriggered2D (Collider2D other)
	{
		if (UI_Manager.instance.uiHUD.ButtonAClicked()) 
		{
			// FindChild looks only at direct children, by name.
			Transform sprite = transform.FindChild("AnimatedSprite");
			tk2dTextMesh tooltip = transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
			if (sprite != null)
			{
				// Destroying the child means a later click finds no sprite, and the null check
				// skips it.
				Destroy(sprite.gameObject);
			}
			if (tooltip != null) 
			{
				AnimationUtils.animateAlpha(tooltip, 1, 0, Holoville.HOTween.UpdateType.Update, null);
			}
			cachedCollider2D.enabled = false;
		}
	}
}
