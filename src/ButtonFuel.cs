/*
 * Runs a fuel-filling encounter on a floor button. While something stands on the button, fuel
 * rises toward full, a percentage text and a shrinking bar show it, and the spaceship's takeoff
 * engine power follows it. The first press starts a coroutine that keeps spawning small spider
 * waves until fuel is full and the restart trigger is enabled. It then turns every spider toward a
 * final target, spawns two large waves, switches music and hands the camera to an animated point.
 * Revert, called through LevelLogic's revertible registry, clears spawned spiders and fuel.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(EventTrigger))]
public class ButtonFuel : FloorButton, IRevertible
{
	[SerializeField] private float _fuelDelta = 1.0f;
	[SerializeField] private SpaceShipController _spaceShip;
	[SerializeField] private AudioClip battleClip;
	[SerializeField] private AudioClip endBattleClip;
    /// <summary>
    /// Holds the running final-scene coroutine; it is never cleared, so the scene starts at most
    /// once per object, even after Revert.
    /// </summary>
    private IEnumerator routine;

    /// <summary>
    /// Fill level, kept in 0..1 by the clamp in AddFuel; 1 means full.
    /// </summary>
    float _fuel;
    tk2dTextMesh _fuelTextMesh;
    SpiderControl[] _spiderPrefabs;
    Transform _spidersRoot;
    Transform _finalSpiderTarget;
    Transform _cameraPosition;
    tk2dSlicedSprite _lineFuelSprite;
    Vector2 _initialLineFuelSize;
    EventTrigger _restartTrigger;

    public override void Awake()
    {
		base.Awake();

        // Every child looked up here must exist under exactly these names, or GetComponent is
        // called on a null transform and Awake fails.
        _fuelTextMesh = 	cachedTransform.FindChild("FuelText").GetComponent<tk2dTextMesh>();

        _spiderPrefabs = 	cachedTransform.FindChild("SpiderPrefabs").GetComponentsInChildren<SpiderControl>(true);
        _spidersRoot = 		cachedTransform.FindChild("Spiders");
		_cameraPosition = 	cachedTransform.FindChild("CameraPosition");
		_finalSpiderTarget = cachedTransform.FindChild("FinalSpiderTarget");
		 
        _lineFuelSprite =	cachedTransform.FindChild("FuelLine").GetComponent<tk2dSlicedSprite>();
        _restartTrigger = 	cachedTransform.FindChild("RestartTrigger").GetComponent<EventTrigger>();

		// Taken once as the full-height reference that UpdateFuelInfo scales down.
		_initialLineFuelSize = _lineFuelSprite.dimensions;
    }

    void Start()
    {
        if(LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }

    void Update()
    {
        // Refreshed every frame so that the text, the bar and the engine power follow fuel added
        // during physics steps.
        UpdateFuelInfo();
    }

    new void OnEnable()
    {
        // OnClick fires once when the button becomes occupied, and OnDown fires on every physics
        // step while it stays occupied.
        OnClick += StartFinalScene;
        OnDown += AddFuel;
    }

    new void OnDisable()
    {
        OnClick -= StartFinalScene;
        OnDown -= AddFuel;
    }

    void OnDestroy()
    {
        if(LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);
        }
    }

    public void Save()
    {

    }

    public void Revert()
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // stable during this loop.
        for(int i=0; i<_spidersRoot.childCount; i++)
        {
			Destroy(_spidersRoot.GetChild(i).gameObject);
        }

        _fuel = 0.0f;
        UpdateFuelInfo();

        SoundManager.instance.SetBackgroundMusic(battleClip);

        UI_Manager.instance.uiEffects.ShowLines();
    }

    void UpdateFuelInfo()
    {
        // Rounds to a whole percent, e.g. fuel 0.456 shows "46%".
        _fuelTextMesh.text = Mathf.RoundToInt(_fuel * 100).ToString() + "%";
		// The bar shrinks as fuel grows and keeps its width: an initial height of 8 and fuel 0.25
		// give 8 * 0.75 = 6.
		_lineFuelSprite.dimensions = new Vector2(_initialLineFuelSize.x, _initialLineFuelSize.y * (1 - _fuel));
        _lineFuelSprite.Build();

        _spaceShip.EnableTakeoffEngine(true);
        _spaceShip.SetTakeoffEnginePower(_fuel);
    }

    void StartFinalScene(FloorButton button)
    {
        if (routine != null)
        {
            return;
        }
        routine = IEStartFinalScene();
        StartCoroutine(routine);
    }

    IEnumerator IEStartFinalScene()
    {
        Transform playerMessage_Tr = LevelLogic.instance.player.messageTargetTransform;
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(Language.Get("LVL_FNL_ON_FUEL_BUTTON"), playerMessage_Tr, 2.0f);
        UI_Manager.instance.uiEffects.ShowLines();
        SoundManager.instance.SetBackgroundMusic(battleClip);

        // Repeats until fuel is full and the restart trigger is enabled at the same time; either
        // condition alone keeps the waves coming.
        while(_fuel < 1.0f || !_restartTrigger.triggerEnabled)
        {
            // Near-zero fuel means no fuel has been added yet or Revert reset it, so waves pause
            // until fuel rises.
            while(_fuel < 0.000001f)
            {
                yield return null;
            }
            // Each pass is a 2 s wait, a wave of 2 to 4 spiders and another 2 s wait, each cut
            // short once fuel reaches 0 or 1.
            yield return StartCoroutine(IEWaitForSecondsOrFuelComlete(2.0f));
            yield return StartCoroutine(IESpawnSpiders());
            yield return StartCoroutine(IEWaitForSecondsOrFuelComlete(2.0f));
        }

        // Closes the restart trigger, then turns every spider already alive toward the final
        // target with its death trigger off.
        _restartTrigger.triggerEnabled = false;

        foreach(SimpleSpiderAI spider in _spidersRoot.GetComponentsInChildren<SimpleSpiderAI>())
        {
            spider.SetTargetList(new[] { _finalSpiderTarget });
            spider.SetTargetIndex(0);
            spider.transform.GetComponent<SpiderControl>().SetDeathTriggerEnable(false);
        }

        cachedCollider2D.enabled = false;
        _fuelTextMesh.gameObject.SetActive(false);

        // Not yielded, so the finale waves run alongside the music, ship animation and camera
        // changes below.
        StartCoroutine(IESpawnSpidersForFinalScene());

        SoundManager.instance.SetBackgroundMusic(endBattleClip);
        _spaceShip.animation.Play();
        UI_Manager.instance.uiEffects.HideLines();
        
        LevelLogic.instance.DisableCameraShakeForTurret();

        GameCameraManager.instance.SetTarget(_cameraPosition);
        GameCameraManager.instance.SetCamera(CameraTypeEnum.FocusPlayer);
        _cameraPosition.animation.Play();
    }

    void AddFuel(FloorButton button)
    {
        // Fuel grows per physics step, not per second: with _fuelDelta 1 and a fixedDeltaTime of
        // 0.02, 50 steps (one second of standing) fill the tank.
        _fuel += _fuelDelta * Time.fixedDeltaTime;
        _fuel = Mathf.Clamp01(_fuel);

        // On the first push after the text was hidden, fades it in from alpha 0 to its own alpha
        // over 2 s.
        if(!_fuelTextMesh.gameObject.activeSelf)
        {
            _fuelTextMesh.gameObject.SetActive(true);
            var initialValue = _fuelTextMesh.color * new Color(1, 1, 1, 0);
            var targetValue = _fuelTextMesh.color * new Color(1, 1, 1, 1);
            _fuelTextMesh.color = initialValue;
		    Holoville.HOTween.HOTween.To(_fuelTextMesh, 2.0f, new Holoville.HOTween.TweenParms().Prop("color", targetValue));
        }
    }

    IEnumerator IESpawnSpiders()
    {
        // Integer Random.Range excludes the upper bound, so a wave has 2 to 4 spiders.
        int spiderCount = UnityEngine.Random.Range(2, 5);

        for(int i=0; i<spiderCount; i++)
        {
            // Stops mid-wave as soon as fuel is full.
            if(_fuel >= 1.0f)
            {
                break;
            }
            // The exclusive upper bound Length - 1 means random picks never use the last prefab;
            // that prefab appears only in the finale.
            SpawnSpider(UnityEngine.Random.Range(0, _spiderPrefabs.Length - 1));
            yield return StartCoroutine(IEWaitForSecondsOrFuelComlete(UnityEngine.Random.Range(1.0f, 1.25f)));
        }
    }

    IEnumerator IEWaitForSecondsOrFuelComlete(float seconds, int steps = 40)
    {
        // Splits the wait into slices, e.g. 2 s over 40 steps is 0.05 s each, and checks fuel
        // between slices.
        for(int i=0; i<steps; i++)
        {
            if(_fuel <= 0 || _fuel >= 1.0f)
            {
                break;
            }
            yield return new WaitForSeconds(seconds / steps);
        }
    }

    IEnumerator IESpawnSpidersForFinalScene()
    {
        // Two waves: 15 spiders when j is 0 and 45 when j is 1, all with colliders and death
        // triggers off.
        for(int j=0; j<2; j++)
        {
            for(int i=0; i<(15 + 30 * j); i++)
            {
                var spider = SpawnSpider(UnityEngine.Random.Range(0, _spiderPrefabs.Length - 1), enableCollider: false);
                // Shifts each spider left by i times 1 to 2 units, so a wave spreads into a line
                // instead of stacking at the spawn point.
                spider.transform.Translate(Vector3.left * (i * UnityEngine.Random.Range(1.0f, 2.0f)));
			    
                spider.SetDeathTriggerEnable(false);
                var spiderAI = spider.transform.GetComponent<SimpleSpiderAI>();
                spiderAI.SetTargetList(new[] { _finalSpiderTarget });
                spiderAI.SetTargetIndex(0);
            }

            if(j == 0)
            {
                yield return new WaitForSeconds(5);
                // After 5 s, the last prefab, which random picks skip, joins the first wave.
                SpawnSpider(_spiderPrefabs.Length - 1, enableCollider: false);
            }
            yield return new WaitForSeconds(2.0f);
        }
    }

    SpiderControl SpawnSpider(int prefabNumber, bool enableCollider = true)
    {
        // The prefabs were gathered including inactive ones. The collider is set before
        // activation, and parenting under _spidersRoot lets Revert and the finale find every
        // spawned spider.
        SpiderControl spider = GameObject.Instantiate(_spiderPrefabs[prefabNumber]) as SpiderControl;
        spider.gameObject.GetComponent<BoxCollider2D>().enabled = enableCollider;
        spider.gameObject.SetActive(true);
		spider.transform.parent = _spidersRoot;
        return spider;
    }
}
