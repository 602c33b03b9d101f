/*
 * Removes the start tile in delayed stages: question pieces on it play their RemoveTile action
 * first, then every object on the tile and the tile itself play it, and finally ActRemove unlinks
 * the tile from its neighbours, clears it and frees the event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RemoveTileEvent : BaseEvent
{
	public const int DROP_ANI_DEPTH = 100;
	
	// override Function ------------------------------------------------
	public override void Activate(int sync, EventManager.EventArg data)
	{
		base.Activate(sync, data);

		float maxDelay = 0;
		bool bExistQuestion = false;
		
		List<BaseObject> list = BaseObject.objectManager.GetObjects(startTile);
		if(list.Count > 0)
		{
			for(int i = 0, icnt = list.Count; i < icnt ; ++i)
			{
				// 물음표가 아니면 패스...
				if(list[i] as PieceQuestion == null) continue;
				
				bExistQuestion = true;
				float delay = list[i].PlayEventAction(BaseObject.ActionType.RemoveTile);
				maxDelay = Mathf.Max(maxDelay, delay);
			}
		}
		
		// Without a question piece the next stage runs at once; otherwise it waits the longest
		// action delay plus 0.5 s.
		if(bExistQuestion == false)
		{
			ActEvent();
		}
		else
		{
			maxDelay += 0.5f;
			EventManager.Instance.AddDelayedQueue(this, maxDelay, ActEvent);
		}
	}

	public override void Clear()
	{
		base.Clear();
	}
	// ------------------------------------------------ override Function
	// inner Function ---------------------------------------------------
	public void ActEvent()
	{
		float maxDelay = 0;

		List<BaseObject> list = BaseObject.objectManager.GetObjects(startTile);
		for(int i = 0, icnt = list.Count; i < icnt ; ++i)
		{
			if(list[i] == null)	continue;

			float delay = list[i].PlayEventAction(BaseObject.ActionType.RemoveTile);
			maxDelay = Mathf.Max(maxDelay, delay);
		}

		float tileDelay = startTile.PlayEventAction(BaseObject.ActionType.RemoveTile);
		maxDelay = Mathf.Max(maxDelay, tileDelay);

		// Delays of 0.3 and 0.7 s give a wait of 0.7 + 0.5 = 1.2 s.
		maxDelay += 0.5f;
		EventManager.Instance.AddDelayedQueue(this, maxDelay, ActRemove);
	}

	/// <summary>
	/// 타일 삭제 이벤트 활성화
	/// </summary>
	public void ActRemove()
	{
		for(int i = 0 ; i < 6 ; ++i)
		{
			Tile t = startTile.GetAdjacent((Defines.Direction)i);
			
			if(t == null)
				continue;
			
			// Each neighbour drops its own link back to the removed tile, found by asking which of
			// its directions points to it.
			Defines.Direction dir = t.GetDirection(startTile);
			t.SetAdjacent(dir, null);
		}

		startTile.Clear();

		BaseObject.objectManager.UpdateObjectCast(startTile);
		
		EventManager.Instance.FreeEvent (this);
	}
	// --------------------------------------------------- inner Function
}
