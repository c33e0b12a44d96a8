/*
 * Plays a one-shot light flash on the PanelLight child when a credit line's cutscene starts: alpha
 * goes to 1 over 0.25 s, then back to 0. canPlay gates this. StartCutscene clears it, and only a
 * later SetText call with non-empty text sets it again, so repeated starts do nothing.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class UI_CreditLine : MonoBehaviour
{
    private Cutscene _cutscene;
    private tk2dTextMesh _textMesh;

    private bool canPlay = true;
    
    void Awake()
    {
        Transform myTransform = transform;
        _cutscene = myTransform.GetComponent<Cutscene>();
        _textMesh = myTransform.FindChild("Text").GetComponent<tk2dTextMesh>();
    }

    public void StartCutscene()
    {
        if (!canPlay) return;
        
        canPlay = false;
        StartCoroutine(IEStartAnimation());
    }

    IEnumerator IEStartAnimation()
    {
        Tweener tweener = transform.FindChild("PanelLight").GetComponent<tk2dSprite>().animateAlpha(0.25f, 1f);
        yield return StartCoroutine(tweener.WaitForCompletion());
        transform.FindChild("PanelLight").GetComponent<tk2dSprite>().animateAlpha(0.25f, 0f);
    }

    public void SetText(string text)
    {
        _textMesh.text = text;
        canPlay = !string.IsNullOrEmpty(text);
    }
}
