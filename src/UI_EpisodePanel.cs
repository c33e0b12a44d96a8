/*
 * Loading screen for a level: shows the level's background and localized title, then loads the
 * level's scene asynchronously. It keeps the screen up for at least MIN_LOADING_TIME of real time.
 * SetLevelIndex must be called before OnShow, which pauses sound and starts the load. Once loading
 * ends, _isShowing is cleared and the audio listener is updated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_EpisodePanel : BasePanel
{
	public const string BACKGROUND_PREFIX = "level";

	public const string LEVEL_NAME_PREFIX = "UI_EPISODE_PANEL_LEVEL_NAME_PREFIX";
	public const float MIN_LOADING_TIME = 2.0f;

	private tk2dSprite _background;
	private tk2dTextMesh _titleTextMesh;
	private tk2dTextMesh _centerTextMesh;

	private int loadLevelIndex = -1;

	private void Awake()
	{
		Transform myTransform = this.transform; 

		_background = myTransform.FindChild("AnchorMC/Background/Sprite").GetComponent<tk2dSprite>();
		_titleTextMesh = myTransform.FindChild("AnchorMC/TitleText").GetComponent<tk2dTextMesh>();
		_centerTextMesh = myTransform.FindChild("AnchorMC/CenterText").GetComponent<tk2dTextMesh>();
	}

	public override void OnShow()
	{
        SoundManager.instance.PauseSound();
		StartCoroutine(IELoadEpisode());
	}

	public void SetLevelIndex(int levelIndex)
	{
		loadLevelIndex = levelIndex;
	}

	public int GetSpriteIdByLevelIndex(int levelIndex)
	{
		int id = _background.GetSpriteIdByName(BACKGROUND_PREFIX + levelIndex.ToString());
		// Falls back to the level1 background when no sprite named, for example, level7 is found,
		// which shows up as an ID of 0.
		return id == 0 ? _background.GetSpriteIdByName(BACKGROUND_PREFIX + 1) : id;
	}

    public static string GetLevelTitle(int levelIndex)
    {
        // For level 4 this gives the localized prefix, then " 4 - ", then the level's name.
        return Language.Get(LEVEL_NAME_PREFIX) + " " + levelIndex + " - " + LevelLogic.GetLevelName(levelIndex);
    }

	private IEnumerator IELoadEpisode()
	{
		_isShowing = true;
		_background.SetSprite(GetSpriteIdByLevelIndex(loadLevelIndex));
	    _titleTextMesh.text = GetLevelTitle(loadLevelIndex);
        yield return StartCoroutine(WaitForRealSeconds(0.5f));
		float time = Time.realtimeSinceStartup;
		// The scene build index is the level index plus one, so level 4 loads scene 5.
		yield return Application.LoadLevelAsync(loadLevelIndex + 1);
		// Remember time to show screen
		time = Time.realtimeSinceStartup - time;
		// Pads a fast load: a 0.7 s load waits 1.3 s more. Counting the first 0.5 s wait, the
		// screen shows for at least 2.5 s.
		if(time < MIN_LOADING_TIME)
			yield return StartCoroutine(WaitForRealSeconds(MIN_LOADING_TIME - time));
		_isShowing = false;
        SoundManager.instance.UpdateAudioListner();
	}
}
