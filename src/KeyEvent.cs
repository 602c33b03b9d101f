/*
 * Runs the key event in three steps chained through EventManager's delayed queue: the start piece
 * plays its Lock action, then ActStep1 destroys it and plays Lock on the LOCK_MODE enemies found
 * for its tile, and ActStep2 fires at each activated neighbour of the start tile and frees the
 * event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class KeyEvent : BaseEvent
{
	/// <summary>
	/// Enemies chosen in ActStep1; Clear sets it back to null.
	/// </summary>
	List<Enemy> listSelectedPieces = null;
	// override Function ------------------------------------------------
	public override void Activate(int sync, EventManager.EventArg data)
	{
		base.Activate(sync, data);

		float maxDelay = -1;
		float delay = startPiece.PlayEventAction(BaseObject.ActionType.Lock);
		maxDelay = Mathf.Max(delay, maxDelay);

		EventManager.Instance.AddDelayedQueue(this, maxDelay, ActStep1);
	}

	public override void Clear()
	{
		base.Clear();
		
		listSelectedPieces = null;
	}
	// ------------------------------------------------ override Function
	// inner Function ---------------------------------------------------
	private void ActStep1()
	{
		startPiece.DestroyObject();

		listSelectedPieces = BaseObject.objectManager.GetEnemies(Defines.PieceType.LOCK_MODE, startPiece.CurrTile);

		float maxDelay = -1;
		float delay = ApplyEvent(listSelectedPieces);
		maxDelay = Mathf.Max(delay, maxDelay);

		EventManager.Instance.AddDelayedQueue(this, maxDelay, ActStep2);

	}
	
	private float ApplyEvent(List<Enemy> list)
	{
		if (list == null)	return 0;
		
		float maxDelay = -1;
		for(int i = 0, icnt = list.Count; i < icnt ; ++i)
		{
			float delay = list[i].PlayEventAction(BaseObject.ActionType.Lock);
			maxDelay = Mathf.Max(maxDelay, delay);
		}
		
		return maxDelay;
	}
	
	public void ActStep2()
	{
		// Directions 0 through 5 are cast to Direction to visit the six neighbours; missing or
		// inactive tiles are skipped.
		for(int i = 0 ; i < 6 ; ++i)
		{
			Tile t = startTile.GetAdjacent((Defines.Direction)i);
			
			if(t == null || t.IsActivated == false)
				continue;
			
			BaseObject.objectManager.FireObject(syncValue, t, Defines.PieceType.LOCK_MODE, Defines.PieceType.KEY_ICON_MODE);
		}

		EventManager.Instance.FreeEvent (this);
	}
	
	// --------------------------------------------------- inner Function
}
