/*
 * Attaches the player's transform to this object when DoApopt is called, or detaches it, as _adopt
 * says.
 */
using UnityEngine;

public class AdoptPlayer : CacheBehaviour {

	[SerializeField]
	private bool _adopt;

	public void DoApopt() {
		PlayerControl player = LevelLogic.instance.player;
		
		if (_adopt) {
			player.cachedTransform.parent = cachedTransform;
		} else {
			// A null parent puts the player back at the scene root.
			player.cachedTransform.parent = null;
		}
	}	
}
