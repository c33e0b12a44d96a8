/*
 * Shows floating text messages and a stone counter on the UI camera. Level and extinction messages
 * take text meshes from a pool of clones of messagePrefab, fade them with HOTween tweens tagged
 * messageTweenID, and release them by deactivating them. The counter shows found versus total
 * stones and reacts to PlayerData events subscribed in OnEnable. Before each show, its tweens are
 * killed and IEShowStoneCountMessage is restarted by name, so a new change resets its timer.
 * ClearAllMessages stops every coroutine and tween and hides everything.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;

public class UI_MessageSystem : MonoBehaviour
{
    public tk2dTextMesh messagePrefab;
    
    /// <summary>
    /// Seconds for a fade in or fade out.
    /// </summary>
    [SerializeField] private float _messageAppearance = 0.5f;
    [SerializeField] private float _extinctionMessageDuration = 1f;
    /// <summary>
    /// Distance in world units that an extinction message rises over _extinctionMessageDuration.
    /// </summary>
    [SerializeField] private float _extinctionMessageSpeed = 2f;
    private tk2dTextMesh _stoneCountTextMesh;
    private tk2dSprite _stoneCountSprite;
    /// <summary>
    /// Seconds the counter stays fully visible before it fades.
    /// </summary>
    [SerializeField] private float _stoneCountMessageDuration = 3f;
    /// <summary>
    /// The tween IDs let message tweens and counter tweens be killed as separate groups.
    /// </summary>
    private const string messageTweenID = "UI_MessageSystem.Message";
    private const string stoneMessageTweenID = "UI_MessageSystem.StoneCountMessage";
    private static Color activeColor = Color.white;
    /// <summary>
    /// Fades tween between opaque white and this transparent white.
    /// </summary>
    private static Color inactiveColor = new Color(1f, 1f, 1f, 0f);
    /// <summary>
    /// The pool: inactive entries are free for GetMessage to reuse.
    /// </summary>
    private List <tk2dTextMesh> _messages = new List<tk2dTextMesh>();
    
    #region ===== MonoBehaviour =====
    private void Awake()
    {
        Transform mt = transform;
        _stoneCountTextMesh = mt.FindChild("AnchorUR/StoneCount/Text").GetComponent<tk2dTextMesh>();
        _stoneCountSprite = mt.FindChild("AnchorUR/StoneCount/Sprite").GetComponent<tk2dSprite>();
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable keeps the handlers from running while
    /// disabled or being added twice.
    /// </summary>
    private void OnEnable()
    {
        PlayerData.instance.OnStoneCountChange += OnStoneCountChange;
        PlayerData.instance.OnInsertedStoneCountChange += OnInsertedStoneCountChange;
    }

    private void OnDisable()
    {
        PlayerData.instance.OnStoneCountChange -= OnStoneCountChange;
        PlayerData.instance.OnInsertedStoneCountChange -= OnInsertedStoneCountChange;
    }
    #endregion ===== MonoBehaviour =====
    
    public void ShowLevelMessage(string text, Transform parent, float duration)
    {
        StartCoroutine(IEShowLevelMessage(text, parent, duration));
    }
    
    public void ShowExtinctionMessage(string text, Vector3 position)
    {
        StartCoroutine(IEShowExtinctionMessage(text, position));
    }

    private void OnStoneCountChange()
    {
        // Debug get all changes the count on the menu, where no level is loaded to count it at.
        if (LevelLogic.instance != null)
        {
            ShowStoneCountAtLevel();
        }
    }
    
    private void OnInsertedStoneCountChange()
    {
        ShowStoneCountMessage();
    }
    
    /// <summary>
    /// Restarting by name works because StopCoroutine with a string only stops coroutines started
    /// through the string overload.
    /// </summary>
    private void ShowStoneCountMessage()
    {
        HOTween.Kill(stoneMessageTweenID);
        StopCoroutine("IEShowStoneCountMessage");
        // The total shown here is the fixed stoneMaxCount, unlike the per-level count elsewhere.
        SetStoneMessage(PlayerData.instance.stoneCount + " / " + PlayerData.stoneMaxCount);
        StartCoroutine("IEShowStoneCountMessage");
    }
    
    /// <summary>
    /// The counter shows the current level's found and total stones, e.g. 2 found of 5 gives "2 /
    /// 5".
    /// </summary>
    public void ShowStoneCountAtLevel()
    {
        HOTween.Kill(stoneMessageTweenID);
        StopCoroutine("IEShowStoneCountMessage");
        int levelId = LevelLogic.instance.GetLevelNum;
        PlayerData playerData = PlayerData.instance;
        SetStoneMessage(playerData.StoneFoundAtLevel(levelId) + " / " + playerData.StoneCountAtLevel(levelId));
        StartCoroutine("IEShowStoneCountMessage");
    }

    /// <summary>
    /// Stopping all coroutines also ends the follow loops and the counter timer before every pooled
    /// message is deactivated.
    /// </summary>
    public void ClearAllMessages()
    {
        StopAllCoroutines();
        
        HOTween.Kill(messageTweenID);
        HOTween.Kill(stoneMessageTweenID);
        foreach (tk2dTextMesh msg in _messages)
        {
            RemoveMessage(msg);
        }
        
        SetStoneMessageActive(false);
    }

    #region ===== Routines =====
    /// <summary>
    /// The message follows the parent's screen position each frame. It fades in, holds for duration
    /// seconds of scaled time, fades out, stops following and returns to the pool.
    /// </summary>
    private IEnumerator IEShowLevelMessage(string text, Transform parent, float duration)
    {
        tk2dTextMesh textMesh = GetMessage();
        textMesh.text = text;
        
        IEnumerator routine = IEFollowPosition(parent, textMesh.transform);
        StartCoroutine(routine);

        Tweener tweener = HOTween.To(textMesh, _messageAppearance, new TweenParms().Prop("color", activeColor).Id(messageTweenID));
        yield return StartCoroutine(tweener.WaitForCompletion());

        yield return new WaitForSeconds(duration);

        tweener = HOTween.To(textMesh, _messageAppearance, new TweenParms().Prop("color", inactiveColor).Id(messageTweenID));
        yield return StartCoroutine(tweener.WaitForCompletion());

        StopCoroutine(routine);
        RemoveMessage(textMesh);
    }
    
    /// <summary>
    /// The world position is projected through the main camera into the UI camera, keeping the
    /// mesh's z, and the text then rises. With the defaults it takes 0.5 s to fade in, 1 s to fade
    /// out, another 0.5 s tween and a 1 s wait, about 3 s before release.
    /// </summary>
    private IEnumerator IEShowExtinctionMessage(string text, Vector3 position)
    {
        tk2dTextMesh textMesh = GetMessage();
        textMesh.text = text;
        Transform meshTransform = textMesh.transform;
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(position);
        Vector3 tmeshPosition = UI_Manager.instance.uiCamera.camera.ScreenToWorldPoint(screenPosition);
        tmeshPosition.Set(tmeshPosition.x, tmeshPosition.y, meshTransform.position.z);
        meshTransform.position = tmeshPosition;
        
        HOTween.To(meshTransform, _extinctionMessageDuration, new TweenParms().Prop("position", meshTransform.position + Vector3.up * _extinctionMessageSpeed).Id(messageTweenID));
        Tweener tweener = HOTween.To(textMesh, _messageAppearance, new TweenParms().Prop("color", activeColor).Id(messageTweenID));
        yield return StartCoroutine(tweener.WaitForCompletion());

        tweener = HOTween.To(textMesh, _extinctionMessageDuration, new TweenParms().Prop("color", inactiveColor).Id(messageTweenID));
        yield return StartCoroutine(tweener.WaitForCompletion());

        tweener = HOTween.To(textMesh, _messageAppearance, new TweenParms().Prop("color", inactiveColor).Id(messageTweenID));
        yield return StartCoroutine(tweener.WaitForCompletion());

        yield return new WaitForSeconds(_extinctionMessageDuration);
        RemoveMessage(textMesh);
    }
    
    /// <summary>
    /// Uses time-scale-independent tweens, so it animates while a panel has frozen time. Levels
    /// with no stones fade the counter out instead. The named timer is left running.
    /// </summary>
    public void ShowStoneCountAtLevel(int levelID)
    {
        HOTween.Kill(stoneMessageTweenID);
        PlayerData playerData = PlayerData.instance;
        if (playerData.StoneCountAtLevel(levelID) > 0)
        {
            SetStoneMessage(playerData.StoneFoundAtLevel(levelID) + " / " + playerData.StoneCountAtLevel(levelID));
            StartCoroutine(IEChangeStoneMessageColor(_messageAppearance, activeColor, UpdateType.TimeScaleIndependentUpdate));
        }
        else
        {
            StartCoroutine(IEChangeStoneMessageColor(_messageAppearance, inactiveColor, UpdateType.TimeScaleIndependentUpdate));
        }
    }
    
    public void HideStoneMessage()
    {
        HOTween.Kill(stoneMessageTweenID);
        StartCoroutine(IEChangeStoneMessageColor(_messageAppearance, inactiveColor, UpdateType.TimeScaleIndependentUpdate));
    }
    
    /// <summary>
    /// Fade in, hold for _stoneCountMessageDuration in scaled time, fade out, then hide both
    /// objects.
    /// </summary>
    private IEnumerator IEShowStoneCountMessage()
    {
        yield return StartCoroutine(IEChangeStoneMessageColor(_messageAppearance, activeColor));
        yield return new WaitForSeconds(_stoneCountMessageDuration);
        yield return StartCoroutine(IEChangeStoneMessageColor(_messageAppearance, inactiveColor));
        SetStoneMessageActive(false);
    }

    /// <summary>
    /// Both parts are reset to transparent so that the following fade always starts from invisible.
    /// </summary>
    private void SetStoneMessage(string text)
    {
        SetStoneMessageActive(true);
        _stoneCountSprite.color = inactiveColor;
        _stoneCountTextMesh.color = inactiveColor;
        _stoneCountTextMesh.text = text;
    }

    private void SetStoneMessageActive(bool isActive)
    {
        _stoneCountSprite.gameObject.SetActive(isActive);
        _stoneCountTextMesh.gameObject.SetActive(isActive);
    }
    
    /// <summary>
    /// Sprite and text share one set of parameters and the stone tween ID; only the text tween is
    /// awaited, and it has the same duration.
    /// </summary>
    private IEnumerator IEChangeStoneMessageColor(float duration, Color color, UpdateType updateType = UpdateType.Update)
    {
        TweenParms prop = new TweenParms().Prop("color", color).UpdateType(updateType);
        HOTween.To(_stoneCountSprite, duration, prop.Id(stoneMessageTweenID));
        Tweener tweener = HOTween.To(_stoneCountTextMesh, duration, prop.Id(stoneMessageTweenID));
        yield return StartCoroutine(tweener.WaitForCompletion());
    }

    /// <summary>
    /// Ends when either transform is destroyed; the message keeps its own z each frame.
    /// </summary>
    private IEnumerator IEFollowPosition(Transform parent, Transform message)
    {
        while (true)
        {
            if (parent == null || message == null)
            {
                yield break;
            }

            Vector3 screenPosition = Camera.main.WorldToScreenPoint(parent.position);
            Vector3 newPosition = UI_Manager.instance.uiCamera.camera.ScreenToWorldPoint(screenPosition);
            newPosition.Set(newPosition.x, newPosition.y, message.position.z);
            message.position = newPosition;
            yield return 0;
        }
    }
    #endregion ===== Routines =====
    
    #region ===== Additional Routines =====
    /// <summary>
    /// Reuses the first inactive mesh, or clones the prefab under this object and adds it to the
    /// pool, which then only grows. It is reset to transparent before it is activated.
    /// </summary>
    private tk2dTextMesh GetMessage()
    {
        tk2dTextMesh tm = _messages.FirstOrDefault(x => !x.gameObject.activeSelf);
        if (!tm)
        {
            tm = Instantiate(messagePrefab) as tk2dTextMesh;
            tm.transform.parent = transform;
            _messages.Add(tm);
        }

        tm.color = inactiveColor;
        tm.gameObject.SetActive(true);

        return tm;
    }
    
    private void RemoveMessage(tk2dTextMesh message)
    {
        message.gameObject.SetActive(false);
    }
    #endregion ===== Additional Routines =====
}
