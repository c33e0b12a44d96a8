using UnityEngine;

public class GameChunk : MonoBehaviour {

	[HideInInspector]
	public int row;//Row index [0;X]
	[HideInInspector]
	public int col;//Col index [0;X]
	public Color solidColor = Color.white;
	public bool ShowTopLetterBox = true;
	public bool ShowBottomLetterBox = true;
}
