/*
 * Runs a one-shot spider cutscene driven by this object's legacy animation. Entering the trigger
 * starts it, and the private step methods stun and carry the player, animate the spider sprite,
 * shake the camera, reveal cracks, show messages and restore control. Cracks are hidden at Start
 * and put in bottom-to-top order there. Revert ignores saved data; once the scene has started, it
 * restarts the music and the animation at the same fixed offset.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class BigSpiderCutScene : BaseTrigger,IRevertible
{
    [SerializeField] private GameObject[] _earthQuakeShowCracks;
    [SerializeField] private AudioClip _clip;

    private tk2dSpriteAnimator _spiderAnimator;
    
    private Transform _playerTarget;

    /// <summary>
    /// Set on the first trigger entry; it is the only state Revert reads, since Save stores
    /// nothing.
    /// </summary>
    private bool _started;

    private void Awake()
    {
        _spiderAnimator = cachedTransform.FindChild("BigSpider").GetComponent<tk2dSpriteAnimator>();
        _playerTarget = cachedTransform.FindChild("Player");
    }

    private void Start()
    {        
        // Shuffle first, then a stable sort by height, so the lowest cracks come first and cracks
        // at equal y stay in random order. For example, heights 1, 0, 1 give the y=0 crack first,
        // then the two y=1 cracks in either order.
        _earthQuakeShowCracks = _earthQuakeShowCracks.OrderBy(x => Random.value).ToArray();
        _earthQuakeShowCracks = _earthQuakeShowCracks.OrderBy(x => x.transform.position.y).ToArray();

        foreach (var crack in _earthQuakeShowCracks)
        {
            // Every crack starts invisible and non-colliding until IEShowCracks turns it on.
            crack.collider2D.enabled = false;
            crack.renderer.enabled = false;
        }

        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }


    void OnDestroy()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);           
        }
    }

    protected override void TriggerEnter2D(Collider2D other)
    {
        animation.Play();
        // Any collider starts the scene; clearing triggerEnabled and setting _started mark it as
        // run for Revert.
        triggerEnabled = false;
        _started = true;
    }

    public void Save()
    {
        
    }

    public void Revert()
    {
        if (!_started)
        {
            return;
        }

        // Music and animation are both seeked to 18.5 s, so the replayed scene and its track start
        // together.
        SoundManager.instance.SetBackgroundMusic(_clip, 0);
        SoundManager.instance.backgroundAudio.time = 18.5f;
        animation.Stop();
        animation["BigSpiderCutSceneAnimation"].time = 18.5f;
        animation.Play();
    }

    private void StunPlayer()
    {
        LevelLogic.instance.player.Stun(true);
        LevelLogic.instance.player.rigidbody2D.isKinematic = true;
        UI_Manager.instance.uiHUD.ShowHUD(false);
    }

    private void UnStunPlayer()
    {       
        LevelLogic.instance.player.Stun(false);
        LevelLogic.instance.player.rigidbody2D.isKinematic = false;
        UI_Manager.instance.uiHUD.ShowHUD(true);
    }

    private void EarthQuake()
    {
        // Both coroutines run side by side: about 3 s of shaking (30 steps of 0.1 s) while the
        // cracks appear.
        StartCoroutine(IEShakeCamera());
        StartCoroutine(IEShowCracks());
    }

    private void StartSpiderRun()
    {
        _spiderAnimator.Play("Spider_run");
    }

    private void CompleteSpiderRun()
    {
        _spiderAnimator.Play("Spider_idle");
    }

    private void PlayerSay(string text)
    {
        text = Language.Get(text);
        var playerTarget = LevelLogic.instance.player.messageTargetTransform;
        UI_Manager.instance.uiMessageSystem.ShowLevelMessage(text, playerTarget, 3f);
    }

    private void ChangeCamera(CameraTypeEnum cameraType)
    {
        GameCameraManager.instance.SetCamera(cameraType);
    }


    private void AdoptPlayer()
    {
        // Parenting to the Player child with zero local offset makes the player follow that
        // transform as the animation moves it, until FreePlayer unparents it.
        LevelLogic.instance.player.cachedTransform.parent = _playerTarget;
        LevelLogic.instance.player.cachedTransform.localPosition = Vector3.zero;
        LevelLogic.instance.player.state = PlayerControl.playerState.Run;
    }

    private void FreePlayer()
    {
        LevelLogic.instance.player.cachedTransform.parent = null;       
        LevelLogic.instance.player.state = PlayerControl.playerState.Idle;
        ShowRedLines();
    }

    private IEnumerator IEShakeCamera()
    {
        for (int i = 0; i < 30; i++)
        {
            // Each step starts a 0.1 s shake toward a random horizontal offset of up to 4 units
            // from the camera's current position, updated in LateUpdate.
            Holoville.HOTween.HOTween.Shake(
                UnityEngine.Camera.main.transform,
                0.1f,
                new Holoville.HOTween.TweenParms()
                    .Prop("position", Camera.main.transform.position + new Vector3(Random.Range(-4f, 4f), 0,0))
                    .UpdateType(Holoville.HOTween.UpdateType.LateUpdate),
                0.2f,
                0.1f
                );
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator IEShowCracks()
    {
        // Reveals the cracks in the bottom-to-top order set in Start, 0.1 to 0.15 s apart,
        // enabling each collider as its crack appears.
        foreach (var crack in _earthQuakeShowCracks)
        {
            crack.renderer.enabled = true;
            crack.collider2D.enabled = true;
            yield return new WaitForSeconds(Random.Range(0.1f,0.15f));
        }   
    }

    private void SetState(PlayerControl.playerState state)
    {
        LevelLogic.instance.player.state = state;
    }

    private void StartMusic()
    {
        SoundManager.instance.SetBackgroundMusic(_clip, 0);
    }

    private void ShowRedLines()
    {
        UI_Manager.instance.uiEffects.ShowLines();
    }

    private void HideRedLines()
    {
        UI_Manager.instance.uiEffects.HideLines();
    }

    private void SaveCheckPoint()
    {
        LevelLogic.instance.SaveCheckpoint();
    }
}
