using System;
using System.Collections.Generic;

using PuzzleCommon;

/// <summary>
/// The timed events of the login reply's EventInfo, one per eEventType_Add. An event counts only
/// between its start and end time.
/// </summary>
public class EventGameManager
{
	public class EventData
	{
		public int RewardType;
		public int BuffValue;
		public DateTime StartTime;
		public DateTime EndTime;
	}

	private static EventGameManager m_instance = null;

	public Dictionary<eEventType_Add, EventData> DataValues = new Dictionary<eEventType_Add, EventData>();

	public static EventGameManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new EventGameManager();
			}
			return m_instance;
		}
	}

	// The shop reads DataValues[CashShopBonus] and CashItem DataValues[Purchasing], so both must
	// be running.
	public bool IsCashEventEnabled
	{
		get { return IsEnabled(eEventType_Add.Purchasing) && IsEnabled(eEventType_Add.CashShopBonus); }
	}

	public bool IsHeartEventEnabled
	{
		get { return IsEnabled(eEventType_Add.eEventType_Add_StaminaRefreshRemainTime); }
	}

	/// <summary>
	/// StartTime and EndTime are DateTime.ToBinary values, as BuffManager reads them. A later event
	/// of the same type replaces the earlier one.
	/// </summary>
	public void RegisterEvent(NetCommon.EventData data)
	{
		EventData evt = new EventData();
		evt.RewardType = data.RewardType;
		evt.BuffValue = data.BuffValue;
		evt.StartTime = DateTime.FromBinary(data.StartTime);
		evt.EndTime = DateTime.FromBinary(data.EndTime);
		DataValues[(eEventType_Add)data.EventType] = evt;
	}

	public void Clear()
	{
		DataValues.Clear();
	}

	private bool IsEnabled(eEventType_Add type)
	{
		EventData evt;
		if (!DataValues.TryGetValue(type, out evt))
			return false;

		return evt.StartTime <= DateTime.Now && DateTime.Now <= evt.EndTime;
	}

	/// <summary>
	/// BuffValue is the minutes taken off the refresh time (PanelStamina shows 30 - BuffValue), so
	/// a running event shortens data, given in seconds.
	/// </summary>
	public int ApplyBuff(eEventType_Add type, int data)
	{
		if (!IsEnabled(type))
			return data;

		return data - DataValues[type].BuffValue * 60;
	}

	public int GetBuffValue(eEventType_Add type)
	{
		return IsEnabled(type) ? DataValues[type].BuffValue : 0;
	}

	/// <summary>
	/// Seconds until the event starts, or while it runs until it ends; 0 after it or for an unknown
	/// type.
	/// </summary>
	public double GetChangeTime(eEventType_Add type)
	{
		EventData evt;
		if (!DataValues.TryGetValue(type, out evt))
			return 0;

		double seconds = (evt.StartTime - DateTime.Now).TotalSeconds;
		if (seconds > 0)
			return seconds;

		seconds = (evt.EndTime - DateTime.Now).TotalSeconds;
		return seconds > 0 ? seconds : 0;
	}
}
