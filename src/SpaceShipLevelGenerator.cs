/*
 * Switches the active SectorMover while a ship flies. SetActiveMover activates the next mover and
 * moves the ship from the old speed to the new one.
 */
using System.Collections;
using UnityEngine;

public class SpaceShipLevelGenerator : MonoBehaviour {
	[SerializeField] private ShipControl spaceShip;
	[SerializeField] public SectorMover[] movers;
	/// <summary>
	/// Static, and Awake only sets it when null, so an existing value is kept.
	/// </summary>
	public static SectorMover currentMover;
	private static SpaceShipLevelGenerator _instance;
	/// <summary>
	/// Found lazily on first access and then cached.
	/// </summary>
	public static SpaceShipLevelGenerator instance
	{
		get
		{
			if(_instance == null) _instance = FindObjectOfType<SpaceShipLevelGenerator>();
			
			return _instance;
		}
	}
	
	void flyUp()
	{
		
	}
	public void PauseMoving(bool pause)
	{
	}

    void Awake()
	{
		if (currentMover == null)
			currentMover = this.movers[0];

	}

	public void SetActiveMover(int number)
	{
		StartCoroutine (IESetActiveMover (number));
	}

	/// <summary>
	/// number must be at least 1, since the previous mover is at number-1. The new mover starts at
	/// the previous speed. The ship is set to the old speed, then one frame later to the new speed.
	/// </summary>
	private IEnumerator IESetActiveMover(int number)
	{
		var previousMover = movers [number - 1];
		currentMover = movers [number];
		currentMover.gameObject.SetActive (true);

		int newSpeed = (int)currentMover.speed;
		currentMover.speed = previousMover.speed;

		spaceShip.SetMoveSpeed ((int)previousMover.speed, 0.1f);
		yield return null;
		spaceShip.SetMoveSpeed (newSpeed, 3f);

	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {


	}
}
