/*
 * Logs progress events to Flurry with the details folded into the event name. For example, level 3
 * with 2 stones logs "Level3_stones_2".
 */
using UnityEngine;

public static class CoreAnalytics
{
	/// <summary>
	/// While this flag is set, the easter egg event is not sent again.
	/// </summary>
	public static bool isEasterEggEventSended = false;
	
	public static void RegisterLevelCompleteEvent(int lvlNumber, int stoneCount)
	{
		FlurryAnalytics.Instance().LogEvent("Level" + lvlNumber + "_stones_" + stoneCount);
	}

	public static void RegisterSpecialLevelCompleteEvent(string specialLevelName)
	{
		FlurryAnalytics.Instance().LogEvent("SpecialLevel_" + specialLevelName);
	}

	public static void RegisterEasterEggEvent()
	{
		if (!isEasterEggEventSended)
		{
			FlurryAnalytics.Instance().LogEvent("Easter_egg_found!");
			isEasterEggEventSended = true;
		}
	}
}
