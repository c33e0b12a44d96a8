/*
 * Hands its object and a static flag to the Flurry agent, then calls FlurryAnalytics.Instance.
 */
using UnityEngine;

public class FlurryAnalyticsListener : MonoBehaviour {
	
	static bool _instanceFound = false;
	void Awake()
	{
		FlurryAnalyticsAgent.RetainGameObject(ref _instanceFound, this.gameObject);
		FlurryAnalytics.Instance();
	}
}
