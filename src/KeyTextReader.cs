/*
 * Loads key-to-text pairs from a TextAsset through ByteReader and serves lookups. It is used
 * either through the lazily created Instance after Load, or through an instance built directly
 * from an asset; each Load replaces the whole dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyTextReader 
{
	public  TextAsset[]						languages;
	
	private Dictionary<string, string> 		mDictionary = new Dictionary<string, string>();
	private static KeyTextReader 			m_instance;
	
	private KeyTextReader(){}
	public	KeyTextReader(TextAsset asset)
	{
		ByteReader reader = new ByteReader(asset);
		mDictionary = reader.ReadDictionary();
	}
	
	public static KeyTextReader Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new KeyTextReader();
			}
			return m_instance;
		}
	}
	
	public	void				Load(string filename)
	{
		TextAsset	asset = Resources.Load(filename) as TextAsset;
		
		ByteReader reader = new ByteReader(asset);
		mDictionary = reader.ReadDictionary();
		asset = null;
	}

	public bool isHaveKey(string key)
	{
		return mDictionary.ContainsKey(key);
	}
	
	/// <summary>
	/// Tries key plus " Mobile" first, then key alone. An unknown key comes back unchanged, and a
	/// null or empty key gives an empty string.
	/// </summary>
	public string Get(string key)
	{
		if (key == null || key.Length < 1)
		{
			return string.Empty;
		}
		
		string b;
		
		if ( mDictionary.TryGetValue(key + " Mobile", out b) )
			return b;
		
		if (mDictionary.TryGetValue(key, out b))
			return b;
		
		return key;
	}
	
	public string Get(string key, params object[] args)
	{	
		string ret = Get(key);
		// Formats only when the lookup found text, because a result equal to the key means nothing
		// matched.
		if (!key.Equals(ret) && args.Length > 0)
		{
			ret = string.Format(ret, args);
		}
		
		return ret;
	}
	
	public bool GetBoolean(string key)
	{
		return bool.Parse(Get(key));
	}
	
	/// <summary>
	/// Parse throws FormatException when the found text, or the key returned for a missing entry,
	/// does not parse.
	/// </summary>
	public int GetInt32(string key)
	{
        return int.Parse(Get(key));
	}
}
