/*
 * Fills an area with kinematic running spiders at start. The first entry into the trigger tweens
 * them upward, and while something stays inside, a coroutine drops a new spider from a spawn point
 * every 5 to 8 seconds; leaving the trigger stops those drops. Every spawned spider is parented to
 * this object and listed so Revert can destroy them all, respawn a fresh set and let the rise run
 * again.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaSpidersCutscene : BaseTrigger, IRevertible {

    [SerializeField] private SpiderControl _spiderPrefab;
    [SerializeField] private Collider2D _area;
    [SerializeField] private Transform _fallSpiderSpawnPoint;

    private bool isRuned = false;


    [SerializeField] private int MinSpidersCount = 3;
    [SerializeField] private int MaxSpidersCount = 5;
    private List<SpiderControl> _spawnedSpiders = new List<SpiderControl>();

    void Start() {
        // The integer Random.Range excludes its upper bound, so the defaults give 3 or 4 spiders,
        // never 5.
        for (int i = 0, count = Random.Range(MinSpidersCount, MaxSpidersCount); i < count; i++ ) {
            SpiderControl spider = SpawnRunSpider();
            _spawnedSpiders.Add(spider);
        }

        if (LevelLogic.instance != null)
            LevelLogic.instance.RegisterRevertibleObject(this);
    }

    void OnDestroy() {
        if (LevelLogic.instance != null)
            LevelLogic.instance.UnregisterRevertibleObject(this);
    }

    /// <summary>
    /// No collider filter is applied here, and each entry starts its own drop loop; exit stops them
    /// all together.
    /// </summary>
    protected override void TriggerEnter2D(Collider2D other) {
        if (!isRuned) Run();

        StartCoroutine(IEFallSpider());
    }

    protected override void TriggerExit2D(Collider2D other) {
        // Only coroutines of this component stop; tweens already started keep moving their
        // spiders.
        StopAllCoroutines();
    }

    public void Save() { }

    public void Revert() {
        isRuned = false;
        // The drop loop stops before the list is emptied so no new spider is added during cleanup.
        StopAllCoroutines();

        foreach(SpiderControl spider in _spawnedSpiders) {
            // The list holds both running and dropped spiders, so both are destroyed.
            Destroy(spider.gameObject);
        }
        _spawnedSpiders.Clear();

        for(int i = 0, count = Random.Range(MinSpidersCount, MaxSpidersCount); i < count; i++) {
            SpiderControl spider = SpawnRunSpider();
            _spawnedSpiders.Add(spider);
        }
    }

    SpiderControl SpawnRunSpider() {
        // Spiders share the area's centre x and z, with y random inside the bounds, giving a
        // vertical line; they spawn rotated 90 degrees about z.
        Vector3 pos = _area.bounds.center;
        pos.y = Random.Range(_area.bounds.min.y, _area.bounds.max.y);

        SpiderControl spider = Instantiate(_spiderPrefab, pos, Quaternion.Euler(0, 0, 90)) as SpiderControl;

        spider.cachedRigidbody2D.isKinematic = true;
        spider.State = SpiderControl.SpiderStateEnum.Run;
        spider.transform.parent = cachedTransform;

        return spider;
    }

    SpiderControl SpawnFallSpider() {
        SpiderControl spider = Instantiate(_spiderPrefab, _fallSpiderSpawnPoint.position, Quaternion.identity) as SpiderControl;

        spider.cachedRigidbody2D.isKinematic = true;
        spider.State = SpiderControl.SpiderStateEnum.Idle;
        spider.transform.parent = cachedTransform;

        return spider;
    }

    IEnumerator IEFallSpider() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(5f, 8f));

            SpiderControl spider = SpawnFallSpider();
            _spawnedSpiders.Add(spider);
            // Each dropped spider moves 64 units down in 3 s, while Run lifts the running ones 64
            // units over 12.5 to 20 s, about 3.2 to 5.1 units per second.
            HOTween.To(spider.transform, 3f, new TweenParms().
                Prop("position", spider.transform.position - Vector3.up * 64).
                Ease(EaseType.Linear));
        }
    }

    private void Run() {
        // The flag makes the rise happen once until Revert clears it.
        isRuned = true;

        foreach (SpiderControl spider in _spawnedSpiders) {
            HOTween.To(spider.transform, Random.Range(12.5f, 20f), new TweenParms().
                Prop("position", spider.transform.position + Vector3.up * 64).
                Ease(EaseType.Linear));
        }
    }

   
} 
