/*
 * Stores links to other waypoints; in Awake each link gets its owning waypoint and the unit
 * direction toward its target in the XY plane.
 */
using UnityEngine;

public class Waypoint : CacheBehaviour {
	[System.Serializable]
	public class Link {
		public Waypoint waypoint;
		
		[System.NonSerialized]
		public Waypoint parent;
		[System.NonSerialized]
		public Vector2 direction;
	}
	
	public Link[] links;

	void Awake() {
		foreach (Link link in links) {
			link.parent = this;
			link.direction = ((Vector2)link.waypoint.cachedTransform.position - (Vector2)cachedTransform.position).normalized;
		}
	}
}
