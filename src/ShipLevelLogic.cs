/*
 * Runs a level as timed phases. Each MoverInfo entry's movers are activated, kept for timeForMover
 * seconds, then deactivated, and _currentPhase tracks the running phase. As an IRevertible, Save
 * stores that phase and Revert restarts the sequence from it.
 */
using System.Collections;
using UnityEngine;

public class ShipLevelLogic : MonoBehaviour, IRevertible
{
	private tk2dSprite _background;
	private tk2dSprite _backgroundBlack;
	private object[] data;

	public MoverInfo[] movers;
	private int _currentPhase = -1;

	//--------- инициализация переменных -------
	private void Awake () 
	{
		Transform target = this.transform; // link to the gameobject
		_backgroundBlack = target.FindChild ("BackgroundSpriteBlack").GetComponent<tk2dSprite>();
	}

	void Start () 
	{
		StartCoroutine(IEChangePhase(0));
		LevelLogic.instance.RegisterRevertibleObject(this);
	}
	
	void OnDestroy()
	{
		if (LevelLogic.instance != null)
		{
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}

	private IEnumerator IEChangePhase(int start)
	{
		if(start != -1)
		{
			bool reinit;
			for(int i = start; i < movers.Length; i++)
			{
				_currentPhase = i;

				// True only if the phase's first mover was already active before this pass. Only
				// then is a checkpoint saved and that mover initialized.
				reinit = movers[i].movers[0].gameObject.activeSelf;
				foreach(var mover in movers[i].movers)
				{
					mover.gameObject.SetActive(true);
				}

				if(reinit)
				{
					LevelLogic.instance.SaveCheckpoint();
					movers[i].movers[0].Initialize();
				}

				yield return new WaitForSeconds(movers[i].timeForMover);

				foreach(var mover in movers[i].movers)
				{
					mover.gameObject.SetActive(false);
				}
			}

            Debug.LogError("!");
		}
	}


	public void Save()
	{
		if (data == null)
		{
			data = new object[1];
		}

		data[0] = this._currentPhase;
	}
	
	public void Revert()
	{
		// Restores the black background to full opacity and stops the running sequence. It then
		// restarts from the saved phase, or from the current phase if Save never ran.
		_backgroundBlack.color = Utils.ChangeTransparent(_backgroundBlack.color, 1f);
        StopAllCoroutines();
		StartCoroutine(IEChangePhase(data == null ? _currentPhase : (int)data[0]));
	}
}
