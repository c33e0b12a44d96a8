/*
 * Holds saved player progress in a lazily created singleton. The constructor reads every value
 * from PlayerPrefs once; after that, the properties serve the cached copies, write changed values
 * straight back to PlayerPrefs and raise change events. Counts and levels are clamped,
 * levelCompleted only grows, and array getters and setters copy so callers never share the cached
 * arrays. Arrays and the sound pair go through PlayerPrefsX, which stores them as delimited
 * strings.
 */
using UnityEngine;
using System.Linq;

public class PlayerData {
	/// <summary>
	/// Level id for each stone by index, so StoneCountAtLevel(1) is 3 and StoneCountAtLevel(6) is
	/// 2.
	/// </summary>
	public static int[] stoneLevel = new int[9] {          1,    1,   1,   2, 3, 4, 5, 6, 6 };

	public const int stoneMaxCount = 9;
	public const int inventoryLength = 5;

	private static PlayerData _instance;
	private string _currentLevelKey = "currentLevel";
	private string _stoneCountKey = "stoneCount";
	private string _insertedStoneCountKey = "insertedStoneCount";
	private string _inventoryKey = "Inventory";
	private string _levelCompletedKey = "LevelCompleted";
	private string _languageCodeKey = "LanguageCode";
	private string _stoneFoundKey = "StoneFound";
	private string _stoneInsertedKey = "StoneInsterted";
	private string _soundPreferencesKey = "SoundPreferencesKey";

	private string _totalGameTimeKey 		= "TotalGameTime";
	private string _totalDeathCountKey 		= "TotalDeathCount";

	private int _currentLevel;
	private int _stoneCount;
	private int _insertedStoneCount;

	private int[][] _inventory;
	private int _levelCompleted;
	private int _languageCode;
	private bool[] _stoneFound;
	private bool[] _stoneInserted;

	private bool _enableMusic;
	private bool _enableSound;	
	
	private int _totalGameTime;
	private int _totalDeathCount;

	public event System.Action OnStoneCountChange;
	public event System.Action OnInsertedStoneCountChange;

	public event System.Action OnInventoryChange;

	public event System.Action OnMusicEnableChange;
	public event System.Action OnSoundEnableChange;

	public static PlayerData instance {
		get {
			// Created on first access, which runs the constructor and reads PlayerPrefs.
			return _instance ?? (_instance = new PlayerData());
		}
	}

	public PlayerData() {
		_currentLevel 			= PlayerPrefs.GetInt(_currentLevelKey, 1);
		_insertedStoneCount 	= PlayerPrefs.GetInt(_insertedStoneCountKey, 0);
		_levelCompleted 		= PlayerPrefs.GetInt(_levelCompletedKey, 1);
		// Assigned through the property, so when the loaded code differs from the field's initial
		// value it is also written back and the language is switched.
		languageCode			= PlayerPrefs.GetInt(_languageCodeKey, (int)Language.GetSystemLanguage());

		_stoneCount 		= PlayerPrefs.GetInt(_stoneCountKey, 0);
		// A stored array keeps its saved length; stoneMaxCount is used only when the key is
		// missing.
		_stoneFound 		= PlayerPrefsX.GetBoolArray(_stoneFoundKey, false, stoneMaxCount);
		_stoneInserted 		= PlayerPrefsX.GetBoolArray(_stoneInsertedKey, false, stoneMaxCount);

		// One inventory per scene index, each read from its own key made of the base key plus the
		// index.
		_inventory			= new int[Application.levelCount][];
		for (int i = 0; i < Application.levelCount; ++i) {
			_inventory[i] 	= PlayerPrefsX.GetIntArray(_inventoryKey + i, 0, inventoryLength);
		}

		// Total time saved before this launch; TotalGameTime adds Time.time to it.
		InitialGameTime		= PlayerPrefs.GetInt(_totalGameTimeKey, 0);
		
		_totalDeathCount 	= PlayerPrefs.GetInt(_totalDeathCountKey, 0);

		// Both flags live in one two-element array, music first, the same order the setters write.
		bool[] soundPreferences = PlayerPrefsX.GetBoolArray(_soundPreferencesKey, true, 2);
		_enableMusic = soundPreferences[0];
		_enableSound = soundPreferences[1];
		if (OnSoundEnableChange != null) {
			OnSoundEnableChange();	
		}
		if (OnMusicEnableChange != null) {
			OnMusicEnableChange();	
		}

		// add default items
		_inventory[3][0] = _inventory[2][0] = _inventory[1][0] = (int)InventoryType.JetPack;
		_inventory[4][0] = (int)InventoryType.SuperJetPack;


	}


	public int itemOnPlayerIndex {
		get;
		set;
	}

	/// <summary>
	/// Marks all nine stones found and none inserted, and resets to level 1. It sets levelCompleted
	/// to three below the scene count, which takes effect only if higher than the current value,
	/// then restarts the UI.
	/// </summary>
	public void GetAll() {
		insertedStoneCount 	= 0;
		stoneInstered 			= new bool[]{ false, false, false, false, false, false, false, false, false };
		stoneFound 				= new bool[]{ true,  true,  true,  true,  true,  true,  true,  true,  true  };
		stoneCount 		  		= stoneMaxCount;
		currentLevel 			= 1;
		levelCompleted 			= Application.levelCount - 3;

		UI_Manager.instance.Restart();

		UI_Manager.instance.uiLevelSelectPanel.InitLevelIcons();
	}
	
	/// <summary>
	/// DeleteAll clears storage, so the cached progress is set back to what empty storage reads
	/// as, and the completed level is reset, before the UI is rebuilt.
	/// </summary>
	public void ClearData() {
		PlayerPrefs.DeleteAll();
		_currentLevel = 1;
		_stoneCount = _insertedStoneCount = _totalDeathCount = 0;
		InitialGameTime = 0;
		_stoneFound = new bool[stoneMaxCount];
		_stoneInserted = new bool[stoneMaxCount];
		for (int i = 0; i < _inventory.Length; ++i) {
			_inventory[i] = new int[inventoryLength];
		}
		_inventory[3][0] = _inventory[2][0] = _inventory[1][0] = (int)InventoryType.JetPack;
		_inventory[4][0] = (int)InventoryType.SuperJetPack;

		ResetCompletedLevel();

		UI_Manager.instance.uiLevelSelectPanel.InitLevelIcons();
		UI_Manager.instance.Restart();

	}

	#region Combined data
	/// <summary>
	/// Rejects arrays that are not exactly inventoryLength long, and stores a copy so later edits
	/// by the caller don't change the cache.
	/// </summary>
	public void SetInventory(int level, int[] inventory) {
		if (inventory == null || inventory.Length != inventoryLength) {
			Debug.LogWarning("Inventory size is static == " + inventoryLength);
			return;
		}

		PlayerPrefsX.SetIntArray(_inventoryKey + level, inventory);
		_inventory[level] = inventory.ToArray();

		DoInventoryChange();
	}

	#endregion

	#region Singular data
	public int currentLevel {
		get {
			return _currentLevel;
		}

		set {
			// Clamped to the last scene index but not from below; an unchanged value writes
			// nothing.
			value = Mathf.Min(value, Application.levelCount - 1);
			if (value != _currentLevel) {
				PlayerPrefs.SetInt(_currentLevelKey, value);
				_currentLevel = value;
			}
		}
	}

	public int stoneCount {
		get {
			return _stoneCount;
		}

		set {
			// Capped at stoneMaxCount; OnStoneCountChange fires only when the stored value
			// actually changes.
			value = Mathf.Min(value, stoneMaxCount);
			if (value != _stoneCount) {
				PlayerPrefs.SetInt(_stoneCountKey, value);
				_stoneCount = value;

				DoStoneCountChange();
			}
		}
	}

	public int insertedStoneCount {
		get {
			return _insertedStoneCount;
		}
		
		set {
			value = Mathf.Min(value, stoneMaxCount);
			if (value != _insertedStoneCount) {
				PlayerPrefs.SetInt(_insertedStoneCountKey, value );
				_insertedStoneCount = value;

				DoInsertedStoneCountChange();
			}
		}
	}

	#endregion

	#region Get methods
	/// <summary>
	/// Returns a copy; an out-of-range level throws.
	/// </summary>
	public int[] GetInventory(int level) {
		return _inventory[level].ToArray();
	}

	/// <summary>
	/// The setter only accepts increases, so the field is zeroed first. Otherwise 1 would be
	/// ignored whenever a higher level had been completed.
	/// </summary>
	public void ResetCompletedLevel() {
		_levelCompleted = 0;
		levelCompleted = 1;
	}

	#endregion

	#region Property
	public  int levelCompleted {
		get {
			return _levelCompleted;
		}
		
		set {
			// Never lowers the value, so replaying an earlier level can't undo progress.
			if (value > _levelCompleted) {
				PlayerPrefs.SetInt(_levelCompletedKey, value);
				_levelCompleted = value;
			}
		}
	}

	public int languageCode {
		get {
			return _languageCode;
		}

		set {
			if (value != _languageCode) {
				PlayerPrefs.SetInt(_languageCodeKey, value);
				_languageCode = value;
				
				Language.SwitchLanguage((LanguageCode)value);
			}
		}
	}

	/// <summary>
	/// Getter and setter both copy; a wrong length is logged and ignored.
	/// </summary>
	public bool[] stoneFound {
		get {
			return _stoneFound.ToArray();
		}
		set {
			if (value == null || value.Length != stoneMaxCount) {
				Debug.LogWarning("Stone array size is static == " + stoneMaxCount);
				return;
			}

			PlayerPrefsX.SetBoolArray(_stoneFoundKey, value);

			_stoneFound = value.ToArray();
		}
	}
	
	public bool[] stoneInstered {
		get {
			return _stoneInserted.ToArray();
		}
		set {
			if (value == null || value.Length != stoneMaxCount) {
				Debug.LogWarning("Stone array size is static == " + stoneMaxCount);
				return;
			}

			PlayerPrefsX.SetBoolArray(_stoneInsertedKey, value);

			_stoneInserted = value.ToArray();
		}
	}

	public bool EnableMusic {
		get {
			return _enableMusic;
		}

		set {
			if (value == _enableMusic) {
				return;
			}

			_enableMusic = value;
			// Rewrites the pair together so the other flag is kept.
			PlayerPrefsX.SetBoolArray(_soundPreferencesKey, new bool[]{_enableMusic, _enableSound});

			if (OnMusicEnableChange != null) {
				OnMusicEnableChange();
			}
		}
	}
	
	public bool EnableSound {
		get {
			return _enableSound;
		}
		
		set {
			
			if (value == _enableSound) {
				return;
			}

			_enableSound = value;
			PlayerPrefsX.SetBoolArray(_soundPreferencesKey, new bool[]{_enableMusic, _enableSound});
			Debug.Log("New sound value " + value);
			if (OnSoundEnableChange != null) {
				OnSoundEnableChange();
			}
		}
	}

	public int TotalGameTime {
		get {
			// Reading this refreshes the total and writes it to PlayerPrefs as a side effect.
			UpdateTotalGameTime();
			return _totalGameTime;
		}

		set {
			_totalGameTime = value;
			PlayerPrefs.SetInt(_totalGameTimeKey, value);
		}
	}

	public int InitialGameTime {
		get;
		private set;
	}

	public void UpdateTotalGameTime() {
		// Example: 100 s saved before launch and Time.time 42.7 give 142.
		TotalGameTime = InitialGameTime + (int)Time.time;
	}

	public int TotalDeathCount {
		get {
			return _totalDeathCount;
		}
		
		set {
			_totalDeathCount = value;
			PlayerPrefs.SetInt(_totalDeathCountKey, value);
		}
	}

	public int StoneCountAtLevel(int levelId) {
		return stoneLevel.Where(x => x == levelId).Count();
	}

	public int StoneFoundAtLevel(int levelId) {
		// Counts stone indices that belong to the level and are marked found; level 1 with stones
		// 0 and 2 found gives 2.
		return Enumerable.Range(0, stoneMaxCount).Where(x => stoneLevel[x] == levelId && _stoneFound[x]).Count();
	}
	#endregion

	#region Private methods
	private void DoInsertedStoneCountChange() {
		if (OnInsertedStoneCountChange != null) {
			OnInsertedStoneCountChange();
		}
	}

	private void DoStoneCountChange() {
		if (OnStoneCountChange != null) {
			OnStoneCountChange();
		}
	}

	private void DoInventoryChange() {
		if (OnInventoryChange != null) {
			OnInventoryChange();
		}
	}

	#endregion
}
