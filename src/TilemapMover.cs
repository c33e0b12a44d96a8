/*
 * Scrolls a chain of tile screens: the first screen moves at speed each frame, and every later
 * screen is placed delta after the one before it, so the strip stays seamless. Hand-placed initial
 * screens can fill the first slots, and any marked removeAfterStart are used only once.
 */
using System.Linq;
using UnityEngine;

public class TilemapMover : RandomizedObjectMover
{
	public Vector3 delta;

	public InitialScreenInfo[] initialScreen;
	
	public override void createNewElement ()
	{
		base.createNewElement ();
		
		lObjects [0].gameObject.SetActive (false);
		
		if (lObjects.Count == 1)
			lObjects [0].position = spawnPoint;
		else
			lObjects.Last().position = lObjects [lObjects.Count - 2].position + delta;
		
		lObjects[0].gameObject.SetActive(true);
	}
	
	public override void removeElement ()
	{
        CrackTile[] crackTiles = lObjects.First().GetComponentsInChildren<CrackTile>();
        foreach (CrackTile ct in crackTiles)
        {
            // Cracked tiles are restored before the screen is recycled, so it comes back whole.
            ct.Restore();
        }
		base.removeElement ();
	}
	
	/// <summary>
	/// Left empty so setup runs only from OnEnable, which calls base.Start itself.
	/// </summary>
	protected override void Start ()
	{
		// Override with nothing
	}
	
	void OnEnable ()
	{
		int keptCount = initialScreen.Length;
		foreach (InitialScreenInfo screenInfo in initialScreen) {
			if (screenInfo.screen == null)
				continue;
			// enable checkpointes
			foreach (CheckPoint ch in screenInfo.screen.GetComponentsInChildren<CheckPoint>())
				ch.EnableCheckpoint();
			
			if (screenInfo.removeAfterStart)
			// quick replacement for Linq Count method
				--keptCount;
		}

		base.Start ();

		InitialScreenInfo[] newInitialScreen = new InitialScreenInfo[keptCount];
		int i = 0;
		foreach (InitialScreenInfo screenInfo in initialScreen) {
			if (!screenInfo.removeAfterStart)
				newInitialScreen [i++] = screenInfo;
		}
		initialScreen = newInitialScreen;
	}
	
	public override void Initialize ()
	{
		while (lObjects.Count > 0)
			base.removeElement ();
		
		// At most three screens are built. Initial screens keep their scene position; the others
		// start at removePoint and step by delta, so slot 1 sits at removePoint + delta.
		for (int i = 0; i < System.Math.Min(3,objects.Length); i++) {
			if (i < initialScreen.Length && initialScreen [i].screen != null) {
				addObjectToList (initialScreen [i].screen);	
			} else {
				addObjectToList (objects [i]);
				lObjects[i].position = (i == 0) ? removePoint : lObjects [i - 1].position + delta;
			}
		}
	}
	
	protected override void Update ()
	{
		if (lObjects.Count > 0) {
			if (checkForAdd (lObjects.Last ()))
				createNewElement ();
			if (checkForRemove (lObjects.First ()))
				removeElement ();
		}
		
		lObjects [0].position += Time.deltaTime * speed;
		for (int i = 1; i < lObjects.Count; ++i)
			lObjects [i].position = lObjects [i - 1].position + delta;
	}
}
