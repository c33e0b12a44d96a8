using UnityEngine;
using Holoville.HOTween;

public class FinalShipCutsceneStart : MonoBehaviour {

    [SerializeField]
    private tk2dTextMesh textMesh;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void StartScene() {
        
    }

    public void HideTips() {
        // Fades the tip text from fully visible to hidden.
        AnimationUtils.animateAlpha(textMesh, 1, 0);
    }
}
