/*
 * Runs the GreatMen event in two stages: every piece sharing the start piece's Type plays its
 * GreatMen action and a PersonBack effect is added at the origin, then after the longest action
 * delay ActExplosion destroys the start piece, damages the others and their surroundings, and
 * frees the event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GreateMenEvent : BaseEvent
{
	// override Function ------------------------------------------------
	public override void Activate(int sync, EventManager.EventArg data)
	{
		base.Activate(sync, data);
		
		List<Piece> list = BaseObject.objectManager.GetPieces(p => p.Type == startPiece.Type);
		
		float maxDelay = -1;
		float delay = ApplyEvent(list);
		maxDelay = Mathf.Max(delay, maxDelay);
		
		EventManager.Instance.AddDelayedQueue(this, maxDelay, ActExplosion);
		
		AudioResources.Instance.Play(Defines.SEType.Piece_Person_Burst);
	}
	
	public override void Clear()
	{
		base.Clear();
	}
	// ------------------------------------------------ override Function
	// inner Function ---------------------------------------------------
	/// <summary>
	/// 이벤트를 적용시킨다.
	/// </summary>
	private float ApplyEvent(List<Piece> list)
	{
		// A null list gives 0; an empty one gives -1, since no delay raises maxDelay.
		if (list == null)	return 0;

		float maxDelay = -1;
		for(int i = 0, icnt = list.Count; i < icnt ; ++i)
		{
			float delay = list[i].PlayEventAction(BaseObject.ActionType.GreatMen);
			maxDelay = Mathf.Max(maxDelay, delay);
		}
		
		EffectManager.Instance.AddEffect(Defines.EffectType.PersonBack, Vector3.zero);
		
		return maxDelay;
		
	}

	/// <summary>
	/// 이벤트 활성화
	/// </summary>
	public void ActExplosion()
	{
		// Pieces are queried again here, after the delay, instead of reusing the list from
		// Activate.
		List<Piece> list = BaseObject.objectManager.GetPieces(p => p.Type == startPiece.Type);
		
		startPiece.DestroyObject();
		// The start piece is taken out so it is not damaged after being destroyed.
		list.Remove(startPiece as Piece);
		
		for(int i = 0, icnt = list.Count; i < icnt ; ++i)
		{
			list[i].Damage(Defines.PieceType.EVOLVING_PERSON_MODE, syncValue);
			
			BaseObject.objectManager.SetDamageAround(syncValue, list[i].CurrTile, Defines.PieceType.SPACE_MODE);
		}
		
		EventManager.Instance.FreeEvent (this);
	}
	// --------------------------------------------------- inner Funcgtion
}
