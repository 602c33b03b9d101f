/*
 * Drops every SHUTTER_MODE enemy row by row, from the highest IndexY down, one row every 0.08 s,
 * then after the longest drop delay destroys them all and frees the event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ShutterEvent : BaseEvent
{
	private const float DESTROY_DELAY = 0.08f;
	private List<Enemy> mTargetList;
	private List<Enemy> mTargetActionList;
	
	private float mShutterDelay;

	// override Function ------------------------------------------------
	public override void Activate(int sync, EventManager.EventArg data)
	{
		CommonDefine.SendAchievementPoint (Defines.AchieveType.RemoveShutter_100, 1, Defines.AchieveType.None);
		
		// Activate sets syncValue and type itself instead of calling base.Activate.
		syncValue = sync;
		type = data.type;
		
		mTargetList = BaseObject.objectManager.GetEnemies (p => p.PieceType == Defines.PieceType.SHUTTER_MODE);
		// Sorting in descending order puts the highest row first, so the first element names the
		// next row to drop.
		mTargetList.Sort((left, right) => {
			return right.CurrTile.IndexY.CompareTo(left.CurrTile.IndexY);
		});

		mTargetActionList = new List<Enemy>(mTargetList);
		
		ApplyEvent();
	}
	// ------------------------------------------------ override Function
	// inner Function ---------------------------------------------------
	private void ApplyEvent()
	{
		if(mTargetActionList.Count == 0)
		{
			EventManager.Instance.AddDelayedQueue(this, mShutterDelay, EventEnd);
		}
		else
		{
			int y = mTargetActionList[0].CurrTile.IndexY;
			// All enemies in that row drop together; with rows at Y 5, 5 and 3, the first pass
			// drops two, the next pass 0.08 s later drops one, and the third finds the list empty
			// and schedules EventEnd.
			List<Enemy> temp = mTargetActionList.FindAll(each => each.CurrTile.IndexY == y);

			for(int i = 0, icnt = temp.Count; i < icnt ; ++i)
			{
				mTargetActionList.Remove(temp[i]);

				float maxDelay = temp[i].PlayEventAction(BaseObject.ActionType.ShutterDrop);
				mShutterDelay = Mathf.Max(maxDelay, mShutterDelay);
			}
			
			EventManager.Instance.AddDelayedQueue(this, DESTROY_DELAY, ApplyEvent);
		}
	}
	
	/// <summary>
	/// 이벤트 활성화
	/// </summary>
	private void EventEnd()
	{
		for(int i = 0, icnt = mTargetList.Count ; i < icnt ; ++i)
		{
			mTargetList[i].DestroyObject();
		}

		mTargetList = null;
		mTargetActionList = null;
		EventManager.Instance.FreeEvent (this);
	}

	// --------------------------------------------------- inner Function
}
