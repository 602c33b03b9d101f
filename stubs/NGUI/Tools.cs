// Stand-in for NGUI's helpers: NGUITools, NGUIMath, ByteReader (the `key = value` text tables) and
// Localization (the current language's table, loaded from Resources/<language>).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	static GameObject mBlankAssets;

	// Atlases and fonts are prefab assets, which are not written here: a widget without one shares a
	// blank one, kept on a hidden object that outlives scene loads.
	internal static T BlankAsset<T>() where T : Component
	{
		if (mBlankAssets == null)
		{
			mBlankAssets = new GameObject("NGUI blank assets");
			mBlankAssets.SetActive(false);
			Object.DontDestroyOnLoad(mBlankAssets);
		}
		T comp = mBlankAssets.GetComponent<T>();
		return comp != null ? comp : mBlankAssets.AddComponent<T>();
	}

	// A copy of prefab under parent, at its origin, on its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// A new widget child of go, drawn above the widgets already under go.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth);
		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		T widget = child.AddComponent<T>();
		widget.depth = depth + 1;
		return widget;
	}

	// As on the device: destroyed at the end of the frame.
	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
			Object.Destroy(obj);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	// Both ends included.
	public static int RandomRange(int min, int max)
	{
		return min == max ? min : Random.Range(min, max + 1);
	}
}

public static class NGUIMath
{
	// A rectangle in texture coordinates (0..1, from the bottom) as pixels from the top.
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		Rect r = new Rect(rect.x * width, (1f - rect.y - rect.height) * height, rect.width * width, rect.height * height);
		return round ? new Rect(Mathf.Round(r.x), Mathf.Round(r.y), Mathf.Round(r.width), Mathf.Round(r.height)) : r;
	}
}

public class ByteReader
{
	readonly string mText;

	public ByteReader(byte[] bytes) { mText = Encoding.UTF8.GetString(bytes); }
	public ByteReader(TextAsset asset) : this(asset.bytes) { }

	// One `key = value` a line, split at the first '=', both trimmed; lines starting with // are
	// skipped, a written \n in a value is a line break, and a later key replaces an earlier one.
	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string line in mText.Split('\n'))
		{
			if (line.StartsWith("//"))
				continue;
			int eq = line.IndexOf('=');
			if (eq > 0)
				dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}

public class Localization
{
	static Localization mInst;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	public static Localization instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = new Localization();
				mInst.currentLanguage = "English";
			}
			return mInst;
		}
	}

	// Setting it loads the table of that name from Resources; with none, the table is empty.
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value)
				return;
			mLanguage = value;
			TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load(value, typeof(TextAsset)) as TextAsset;
			mDictionary = asset != null ? new ByteReader(asset).ReadDictionary() : new Dictionary<string, string>();
		}
	}

	// The text for key, its "<key> Mobile" form first; a missing key gives the key itself.
	public string Get(string key)
	{
		string val;
		if (mDictionary.TryGetValue(key + " Mobile", out val) || mDictionary.TryGetValue(key, out val))
			return val;
		return key;
	}

	public string Get(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}
}
