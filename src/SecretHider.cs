/*
 * Draws a cover sprite from the start and stops drawing it the first time a filtered collider
 * enters.
 */
using UnityEngine;

public class SecretHider : BaseTrigger {

	private tk2dSprite spriteHider;
	private MeshRenderer meshRenderer;
	
	private void Awake() {
		// The child named SpriteHider has to exist with a tk2dSprite, or Awake throws.
		spriteHider = cachedTransform.FindChild("SpriteHider").GetComponent<tk2dSprite>();
		meshRenderer = spriteHider.gameObject.GetComponent<MeshRenderer>();
		meshRenderer.enabled = true;
	}
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		// Disabling the collider makes the hiding permanent, since nothing here turns the renderer
		// back on.
		cachedCollider2D.enabled = false;

		meshRenderer.enabled = false;
	}	
}
