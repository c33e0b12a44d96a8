/*
 * Picks scrolling objects at random, skipping any already on screen: a used flag per entry of
 * objects is set on adding and cleared on removal.
 */
using System;
using System.Linq;
using UnityEngine;

public class RandomizedObjectMover : ObjectMover
{
	protected bool[] used;
	
	protected static System.Random rnd = new System.Random ();
	
	public override int nextObject ()
	{
		int selectedNum;
		do {
			// Loops until a free index comes up, so at least one entry must be unused when this is
			// called.
			selectedNum = rnd.Next (objects.Length);
		} while (used [selectedNum]);
		return selectedNum;
	}

	protected override void addObjectToList (Transform t)
	{
		base.addObjectToList (t);
		int idx = Array.IndexOf (objects, t);
		if (idx >= 0)
			used [idx] = true;
	}

	public override void removeElement ()
	{
		int idx = Array.IndexOf (objects, lObjects.First ());
		if (idx >= 0)
			used [idx] = false;
		
		base.removeElement ();
	}

	protected override void Awake ()
	{
		used = new bool[objects.Length];
	}
}
