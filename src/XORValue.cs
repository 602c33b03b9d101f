/*
 * Stores an int XORed with a random per-instance key, plus a complemented copy of it. The getter
 * returns 0 when the two stored forms disagree.
 */
using UnityEngine;

public class XORValue
{
	public XORValue()
	{
	}
	
	public int Value
	{
		set	{
			InitKey();
			
			_data = value ^ _key;
			_bitwiseValue = ~(value ^ _key);					
		}
		get	{
			int code = _data ^ _key;
			
			if (code != (~_bitwiseValue ^ _key)) {
				return 0;
			}
			
			return code;			
		}
	}

	const int MIN_VALUE = 255;
	const int MAX_VALUE = 1048575;

	void InitKey()
	{
		// The key is drawn once, and later sets reuse it.
		if(_key != 0) return;

		_key = Random.Range(MIN_VALUE, MAX_VALUE);
	}

	public void Init()
	{
		InitKey();
		
		Value = 0;
	}	
	
	private int _key;
	private int _bitwiseValue;
	private int _data;
	
	public static XORValue Encrypt()
	{
		return new XORValue();
	}
};
