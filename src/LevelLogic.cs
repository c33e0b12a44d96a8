/*
 * Runs a level scene. It builds a column-by-row grid of chunks for position lookups, and spawns
 * the player and wires the camera, audio listener and light to it. It also carries the inventory
 * from one level to the next through PlayerData. A checkpoint system snapshots every registered
 * IRevertible along with the music clip and UI effect states. A faded reload restores them later.
 * Level numbers come from scene build indices: scene 1 is the tutorial, and a scene's level number
 * is its index minus one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class LevelLogic : MonoBehaviour
{
    public bool OptimizedCracks;
    public Transform playerSpawnPoint;
    [SerializeField] private bool spawnPlayerOnStart = true;
    [SerializeField] private bool lightingEnabled = false;
    [SerializeField] private AudioClip backgroundMusic;
    [SerializeField] private PlayerControl playerPrefab;
    public string[] levelCompleteMessages;
    public string levelCompleteBottomText = string.Empty;
    public string levelStartBottomText = string.Empty;
    [SerializeField] private tk2dSprite _background;

    [NonSerialized, HideInInspector] public PlayerControl player;
    [HideInInspector] public int rows, cols;
    /// <summary>
    /// Each chunk carries its own col and row; Awake slots them into chunkGrid using those values.
    /// </summary>
    [HideInInspector] public GameChunk[] chunks;
    [SerializeField] public Turret[] turrets;

    /// <summary>
    /// Indexed [col, row]; cols and rows must cover every chunk's coordinates or Awake throws.
    /// </summary>
    private GameChunk[,] chunkGrid;
    private const string LVL_PREFIX = "LVL";
    private const string LVL_NAME = "NAME";
    private const string LVL_PREVIEW_TEXT = "PREVIEW_TEXT";

    /// <summary>
    /// World units per chunk, used by GetCurrentChunk to turn a position into grid indices.
    /// </summary>
    private static Vector2 _chunkSize = new Vector2(32, 16);
    public static Vector2 chunkSize { get { return _chunkSize; } }


    /// <summary>
    /// A struct field, so SaveCheckpoint's member assignments write straight into it; it starts
    /// with a null clip and both flags false until the first save.
    /// </summary>
    private Checkpoint _checkpoint;
    private bool _loadingCheckpoint;

    /// <summary>
    /// Set for the whole fade-and-restore coroutine so a second request made during it is ignored.
    /// </summary>
    private bool _isLoadingCheckpoint;
    private Bounds _levelBounds;

    private List<CheckPoint> checkPointList = new List<CheckPoint>();
    private static LevelLogic _instance;

    private List<InventoryThing> _inventoryThingOnLevel = new List<InventoryThing>();
    private List<IRevertible> _revertibleObjects = new List<IRevertible>();

    public Bounds LevelBounds
    {
        get
        {
            // A zero size means the bounds were never read, so the background renderer's bounds
            // are fetched once and cached.
            if (_levelBounds.size == Vector3.zero)
            {
                _levelBounds = _background.renderer.bounds;
            }

            return _levelBounds;
        }
    }
    public static LevelLogic instance
    {
        get
        {
            // Looked up lazily from the scene; logs a warning and returns null if no LevelLogic
            // exists, which callers such as PhysicObject check for.
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelLogic>();
                if (_instance == null)
                {
                    Debug.LogWarning("Level logic object not found!");
                }
            }
            return _instance;
        }
    }

    public bool isTutorial
    {
        get { return Application.loadedLevel == 1; }
    }

    public bool isLastLevel
    {
        get { return Application.loadedLevel == Application.levelCount - 1; }
    }

    public int GetLevelNum
    {
        // Scene 3 gives level 2, so the tutorial scene is level 0.
        get { return Application.loadedLevel - 1; }
    }

    #region MonoEvents

    private void Awake()
    {
        Application.targetFrameRate = 60;
        // Filled here rather than in Start so GetCurrentChunk works for other components' Start
        // calls.
        chunkGrid = new GameChunk[cols, rows];
        foreach (var gameChunk in chunks)
        {
            chunkGrid[gameChunk.col, gameChunk.row] = gameChunk;
        }
    }

    private IEnumerator Start()
    {
        yield return new WaitForFixedUpdate(); // FIX UNITY 5.4.0 BUG !!! 

        SetBackroundMusic();

        // The player is spawned only when enabled here; otherwise SpawnPlayer must be called from
        // elsewhere before StartLevel, which dereferences player.
        if (spawnPlayerOnStart)
        {
            SpawnPlayer();
        }

        ShowStartBottomText();

        switch (Application.loadedLevelName)
        {
            case "lvl3":
                GameCenterExample.instance.SubmitAchievment("expedition.achievment.id1");
                break;
        }
    }

    #endregion

    #region Public methods

    public void SetBackroundMusic()
    {
        SoundManager.instance.SetBackgroundMusic(backgroundMusic, 0f);
    }

    public void SpawnPlayer()
    {
        // Guards against spawning twice; an already-set player is left as is.
        if (!player)
        {
            player = (PlayerControl)Instantiate(playerPrefab, playerSpawnPoint.position, Quaternion.identity);
            player.gameObject.layer = LayerMask.NameToLayer("Player");

            // A negative x scale on the spawn point marks a left-facing spawn, so the new player
            // is flipped to match.
            if (playerSpawnPoint.localScale.x < 0)
            {
                player.Flip();
            }

            SoundManager.instance.SetListener(player.transform);
            GameCameraManager.instance.SetTarget(player.transform);
            player.SwithPlayerLight(lightingEnabled);
        }
    }

    private void OnPlayerSpawned()
    {
        SaveCheckpoint();
    }

    /// <summary>
    /// Order matters: the inventory must be restored before unique duplicates are hidden, and the
    /// checkpoint is saved last so a reload returns to this restored state.
    /// </summary>
    public void StartLevel()
    {
        LoadPlayerData();
        DisableUniqueThingsOnLevel();

        UI_HUD uiHUD = UI_Manager.instance.uiHUD;

        uiHUD.ShowHUD(true);
        uiHUD.SetButtonsVisible(!isTutorial);

        SaveCheckpoint();
    }

    public void FinishLevel()
    {
        // Must run first: the analytics call reads currentLevel, which this sets to loadedLevel +
        // 1, so subtracting 2 gives this level's number (scene 3 reports 2).
        SavePlayerData();
        CoreAnalytics.RegisterLevelCompleteEvent(PlayerData.instance.currentLevel - 2,
                      PlayerData.instance.stoneCount);

        UI_Manager.instance.uiHUD.ShowHUD(false);
        UI_Manager.instance.ShowLevelCompliteDialog(levelCompleteBottomText, levelCompleteMessages);
    }

    public void FinishLastLevel(int targetLvlNumber)
    {
        CoreAnalytics.RegisterSpecialLevelCompleteEvent("Last_level_ completed");
        UI_Manager.instance.uiHUD.ShowHUD(false);
        UI_Manager.instance.ShowLastLevelCompliteDialog(levelCompleteBottomText, levelCompleteMessages,
                                                        targetLvlNumber);
    }

    public void FinishShipLevel()
    {
        CoreAnalytics.RegisterSpecialLevelCompleteEvent("Ship_level_ completed");

        UI_Manager.instance.ShowOutro();

        GameCenterExample.instance.SubmitAchievment("expedition.achievment.id4");
    }

    public void LoadNextLevel()
    {
        // Clamped to the last scene, so calling this on the final level reloads it instead of
        // passing an invalid index.
        Application.LoadLevel(Mathf.Min(Application.loadedLevel + 1, Application.levelCount - 1));
    }

    public AsyncOperation LoadNextLevelAsync()
    {
        return Application.LoadLevelAsync(Mathf.Min(Application.loadedLevel + 1, Application.levelCount - 1));
    }

    public void AddInventoryThing(InventoryThing thing)
    {
        _inventoryThingOnLevel.Add(thing);
    }

    public void RemoveInventoryThing(InventoryThing thing)
    {
        _inventoryThingOnLevel.Remove(thing);
    }

    /// <summary>
    /// Integer division after truncation: with bounds min at (0,0), position (70,20) gives col
    /// 70/32 = 2 and row 20/16 = 1. Positions outside the bounds are clamped to the edge chunks.
    /// </summary>
    public GameChunk GetCurrentChunk(Vector3 worldPosition)
    {
        Vector3 localPosition = worldPosition - LevelBounds.min;
        int colIndex = (int)localPosition.x / (int)chunkSize.x;
        int rowIndex = (int)localPosition.y / (int)chunkSize.y;

        colIndex = Mathf.Clamp(colIndex, 0, cols - 1);
        rowIndex = Mathf.Clamp(rowIndex, 0, rows - 1);

        return chunkGrid[colIndex, rowIndex];
    }

    public void ShowStartBottomText()
    {
        UI_Manager.instance.ShowBottomTextMessage(levelStartBottomText);
    }

    public void DisableCameraShakeForTurret()
    {
        foreach (var turret in turrets)
        {
            turret.CameraShakeEnabled = false;
        }
    }

    /// <summary>
    /// The Contains check keeps each object from being saved or reverted twice per checkpoint.
    /// </summary>
    public void RegisterRevertibleObject(IRevertible revetibleObject)
    {
        if (!_revertibleObjects.Contains(revetibleObject))
        {
            _revertibleObjects.Add(revetibleObject);
        }
    }

    public void UnregisterRevertibleObject(IRevertible revetibleObject)
    {
        _revertibleObjects.Remove(revetibleObject);
    }

    /// <summary>
    /// Each revertible object stores its own state; the checkpoint struct then records the current
    /// music clip and whether the lines and particle UI effects are playing.
    /// </summary>
    public void SaveCheckpoint()
    {
        foreach (var rObject in _revertibleObjects)
        {
            rObject.Save();
        }

        _checkpoint.backgroundAudioClip = SoundManager.instance.backgroundAudio.clip;
        _checkpoint.linesEffectPlaying = UI_Manager.instance.uiEffects.uiLinesEffect.isPlaying;
        _checkpoint.particleEffectPlaying = UI_Manager.instance.uiEffects.uiParticleEffect.isPlaying;
    }

    public void LoadCheckPointWithFade()
    {
        if (!_isLoadingCheckpoint)
        {
            StartCoroutine(IELoadCheckPointWithFade());
        }
    }

    #endregion

    #region Static

    public static string GetLevelName(int levelIndex)
    {
        // Index 3 builds the localization key "LVL3_NAME".
        string key = LVL_PREFIX + levelIndex.ToString() + "_" + LVL_NAME;
        return Language.Get(key);
    }

    public static string GetLevelPreviewText(int levelIndex)
    {
        string key = LVL_PREFIX + levelIndex.ToString() + "_" + LVL_PREVIEW_TEXT;
        return Language.Get(key);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// The revert happens while the screen is fully faded in, so the jump in object positions isn't
    /// seen.
    /// </summary>
    private IEnumerator IELoadCheckPointWithFade()
    {
        _isLoadingCheckpoint = true;

        yield return StartCoroutine(UI_Manager.instance.uiEffects.ShowFadeIn(1f));
        LoadCheckPoint();
        yield return StartCoroutine(UI_Manager.instance.uiEffects.ShowFadeOut(1f));

        _isLoadingCheckpoint = false;
    }

    private void LoadCheckPoint()
    {
        // Effects are explicitly shown or hidden, so both states are restored rather than only
        // turning effects on.
        SoundManager.instance.SetBackgroundMusic(_checkpoint.backgroundAudioClip, 0f);

        if (_checkpoint.linesEffectPlaying)
        {
            UI_Manager.instance.uiEffects.ShowLines();
        }
        else
        {
            UI_Manager.instance.uiEffects.HideLines();
        }

        if (_checkpoint.particleEffectPlaying)
        {
            UI_Manager.instance.uiEffects.ShowEarthParticles();
        }
        else
        {
            UI_Manager.instance.uiEffects.HideParticles();
        }

        foreach (var rObject in _revertibleObjects)
        {
            rObject.Revert();
        }
    }

    private void LoadPlayerData()
    {
        // The array is stored under this level's number by the previous level's SavePlayerData;
        // each slot holds an InventoryType value, with None meaning empty.
        int[] inventory = PlayerData.instance.GetInventory(GetLevelNum);
        for (int i = 0; i < inventory.Length; i++)
        {
            InventoryType type = (InventoryType)inventory[i];

            if (type == InventoryType.None)
            {
                player.Inventory[i] = null;
            }
            else
            {
                InventoryThing thing = InventoryFactory.instance.InstantiateThing(type, player.transform.position);
                player.Inventory[i] = thing;
                // Items tied to the player go through the player's own add logic; others are kept
                // inactive and parented to the player until used.
                if (thing.relateToPlayer)
                {
                    player.AddThingToInventory(thing);
                }
                else
                {
                    thing.gameObject.SetActive(false);
                    thing.transform.parent = player.transform;
                }
            }
        }

        // Cleared first so the saved index, if any, reselects the held item through the same path
        // as a UI click; -1 means nothing was held.
        player.relatedItem = null;
        if (PlayerData.instance.itemOnPlayerIndex > -1)
        {
            player.OnUIInventoryItemClick(PlayerData.instance.itemOnPlayerIndex);
        }
    }

    private void SavePlayerData()
    {
        // Both fields point at the next scene index, marking this one as done.
        PlayerData.instance.currentLevel = Application.loadedLevel + 1;
        PlayerData.instance.levelCompleted = Application.loadedLevel + 1;

        int itemOnPlayerIndex = -1;

        int[] inventory = new int[PlayerData.inventoryLength];
        for (int i = 0; i < inventory.Length; i++)
        {
            InventoryThing thing = player.Inventory[i];
            inventory[i] = thing ? (int)thing.itemType : (int)InventoryType.None;

            // Remembers which slot held the item in the player's hand so LoadPlayerData can
            // reselect it.
            if (thing && thing == player.relatedItem)
            {
                itemOnPlayerIndex = i;
            }
        }

        // Saved under the next level's number, which is the key the next scene's LoadPlayerData
        // reads as its own GetLevelNum.
        PlayerData.instance.SetInventory(GetLevelNum + 1, inventory);
        PlayerData.instance.itemOnPlayerIndex = itemOnPlayerIndex;
    }

    /// <summary>
    /// A unique item already carried in from the previous level hides every other copy of the same
    /// type placed in this level, but not the carried instance itself.
    /// </summary>
    private void DisableUniqueThingsOnLevel()
    {
        foreach (var thing in player.Inventory)
        {
            if (thing && thing.unique)
            {
                var thingsOnLevel = _inventoryThingOnLevel.Where(x => x.itemType == thing.itemType && x != thing).ToArray();

                foreach (var thingOnLevel in thingsOnLevel)
                {
                    thingOnLevel.gameObject.SetActive(false);
                }
            }
        }
    }

    #endregion

    #region Reverting system

    private struct Checkpoint
    {
        public AudioClip backgroundAudioClip;
        public bool linesEffectPlaying;
        public bool particleEffectPlaying;
    }

    #endregion
}
