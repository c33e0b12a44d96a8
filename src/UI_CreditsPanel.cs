/*
 * Scrolls localized credits upward one line at a time. Each line is spawned from a prefab once the
 * previous line has risen far enough, and is destroyed once it passes the top. Live lines sit in a
 * fixed ring buffer between pStart (oldest) and pEnd (one past newest), while pText counts the
 * lines of text already spawned. OnShow must run first to fill text and reset the indexes. The
 * panel stops showing when the buffer is empty and all text is used.
 */
using UnityEngine;

public class UI_CreditsPanel : BasePanel
{
	[HideInInspector]
	public string[] text;
	public GameObject linePrefab;

	public float spawnY = -9;
	public float destroyY = 11;

	public float lineHeight = 2.5f;
	public float textSpeed = 1.5f;

	public float startAnimationY;

	/// <summary>
	/// Ring buffer of live lines. With the defaults a line spawns every 2.5 / 1.5 ≈ 1.7 s and lives
	/// about 20 / 1.5 ≈ 13 s, so roughly 8 slots are in use at once.
	/// </summary>
	UI_CreditLine[] lines = new UI_CreditLine[30];
	int pStart, pEnd;
	int pText;

	public float multiplier = 3;

	const string CREDITS_KEY = "CREDITS";

	Transform _parentForLines;

	void Awake()
	{
		_isShowing = true;
		_parentForLines = transform.FindChild("AnchorMC/Credits");
	}

	void OnEnable()
	{
		_isShowing = true;
	}

	void OnDisable()
	{
		_isShowing = false;
	}

	public override void OnShow()
	{
		text = Language.Get(CREDITS_KEY).Split('\n');
		pStart = pEnd = pText = 0;
		CreateNewLine();
	}

	void CreateNewLine()
	{
		if(pText >= text.Length) return;

		GameObject go = (GameObject)Instantiate(linePrefab, Vector3.zero, Quaternion.identity);
		go.transform.parent = _parentForLines;
		go.transform.localPosition = new Vector3(0, spawnY, 0);
		UI_CreditLine line = go.GetComponent<UI_CreditLine>();
		line.SetText(text[pText++]);
		lines[pEnd] = line;
		pEnd = (pEnd + 1) % lines.Length;
	}

	void Update()
	{
		// Holding any key or touch doubles the scroll speed. The multiplier field is overwritten
		// here every frame.
		if(Input.touchCount> 0 || Input.anyKey)
		{
			multiplier = 2;
		}
		else
		{
			multiplier = 1;
		}

		if(pStart == pEnd && pText == text.Length)
		{
			_isShowing = false;
			return;
		}

		for(int i = pStart; i != pEnd; i = ((i + 1) % lines.Length))
		{
			if(lines[i] == null)continue;
			lines[i].transform.localPosition = new Vector3(0, lines[i].transform.localPosition.y + textSpeed * Time.unscaledDeltaTime * multiplier, 0);

			if(lines[i].transform.localPosition.y > startAnimationY)
			{
				// Called on every frame while the line is above startAnimationY, not just once.
				lines[i].StartCutscene();
			}
		}

		if(lines[pStart] != null)
		{
			if(lines[pStart].transform.localPosition.y > destroyY)
			{
				Destroy(lines[pStart].gameObject);
				lines[pStart] = null;
				pStart = (pStart + 1) % lines.Length;
			}
		}

		// Index of the newest line, wrapping backwards: pEnd 0 gives (30 + 0 - 1) % 30 = 29.
		int ind = (lines.Length + pEnd - 1) % lines.Length;

		if(lines[ind] != null)
		{
			if(lines[ind].transform.localPosition.y > spawnY + lineHeight)
			{
				CreateNewLine();
			}
		}
	}
}
