/*
 * Keeps timed bonuses per event type and applies them only while the local clock is inside each
 * bonus's window. RegisterBuff creates or overwrites the entry for a type. ApplyBuff, GetBuffValue
 * and GetChangeTime read the same table, and each treats a missing or out-of-window entry as no
 * buff. The lazily created singleton holds the table for every caller.
 */
using System;
using System.Collections.Generic;

using PuzzleCommon;

public class BuffManager
{
	private static BuffManager m_instance = null;
    
    // 케시 이벤트 유무
	public bool IsCashEventEnabled { get; set; }

	class BuffData
	{
        // 이벤트 보상 혹은 사용에 대한 추가/감소값. 백분율로 표시됨
        public int change_value;
        // 이벤트 시작 시각
        public DateTime start_time;
        // 이벤트 종료 시각
        public DateTime end_time;
	}

	private Dictionary<eBuffEventType, BuffData> dicBuffData = new Dictionary<eBuffEventType, BuffData>();

	public static BuffManager Instance 
	{
		get {
			if (m_instance == null) {
				m_instance = new BuffManager();
			}
			return m_instance;
		}
	}

    public void RegisterBuff(eBuffEventType type, int change, long start, long end)
    {
        BuffData buff = null;
		// Registering a type again reuses its entry and overwrites all three values.
		if( dicBuffData.ContainsKey( type ) )
        {
		    buff = dicBuffData[type];
		}
        else
        {
            buff = new BuffData();
            dicBuffData.Add(type, buff);
        }

        buff.change_value = change;
        // Start and end arrive in DateTime binary form, which carries ticks plus kind, as produced
        // by DateTime.ToBinary.
        buff.start_time = DateTime.FromBinary(start);
        buff.end_time = DateTime.FromBinary(end);
    }

    public void Clear()
    {
        dicBuffData.Clear();
    }

    private bool IsValid(BuffData data)
    {
        // The buff is active when start <= now <= end, and both bounds count.
        if ((DateTime.Now - data.start_time).TotalSeconds < 0)
        {
            return false;
        }

        if ((data.end_time - DateTime.Now).TotalSeconds < 0)
        {
            return false;
        }

        return true;
    }

    // 버프 적용 시 반환값
    public int ApplyBuff(eBuffEventType type, int data)
    {
        if (!dicBuffData.ContainsKey(type))
        {
            return data;
        }

        if ( !IsValid( dicBuffData[type] ) )
        {
            return data;
        }

        float result = 0;
        switch (type)
        {
            case eBuffEventType.eBuffEventType_GameMoney:
                // Returns only the bonus part: data 1000 with change_value 20 gives 1000 * 0.2 =
                // 200. The int cast truncates, so data 15 at 10 gives 1.
                result = data * (dicBuffData[type].change_value * 0.01f);
                break;
            case eBuffEventType.eBuffEventType_Stamina:
                // The stamina buff ignores the input and returns the flat configured value.
                result = dicBuffData[type].change_value;
                break;
        }

        // Any type without a case here yields 0, not the input.
        return (int)result;
    }

	// 곱셈된 백분율 결과가 아닌 버프 설정값을 반환
	public int GetBuffValue( eBuffEventType type )
	{
		if( !dicBuffData.ContainsKey( type ) )
		{
			return 0;
		}

		if( !IsValid( dicBuffData[type] ) )
		{
			return 0;
		}

		return dicBuffData[type].change_value;
	}

    /// <summary>
    /// Returns the seconds until the start if the buff is still pending, otherwise the seconds
    /// until the end, otherwise 0. For example, a buff that is active and ends 90 s from now
    /// returns about 90.
    /// </summary>
    public double GetChangeTime(eBuffEventType type)
    {
        if (!dicBuffData.ContainsKey(type))
        {
            return 0;
        }

        var data = dicBuffData[type];

        var time = (data.start_time - DateTime.Now);
        if ( time.TotalSeconds > 0 )
        {
            return time.TotalSeconds;
        }

        time = (data.end_time - DateTime.Now);
        if (time.TotalSeconds > 0)
        {
            return time.TotalSeconds;
        }

        return 0;
    }
}
