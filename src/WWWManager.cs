using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads one URL at a time, in the order asked, and hands each finished request to its
/// callback. Each request gets a private key by which it can be stopped.
/// </summary>
public class WWWManager : MonoBehaviour
{
	public delegate void CallbackLoadComplete(WWWObject wwwObject);

	public class WWWObject
	{
		public string url;
		public string privateKey;
		public WWW www;
		public CallbackLoadComplete callback;

		public Texture2D Texture { get { return www.texture; } }
	}

	static WWWManager instance = null;

	public static WWWManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(WWWManager)) as WWWManager;

				if (instance == null)
				{
					GameObject _mgr = new GameObject("WWWManager");
					instance = _mgr.AddComponent<WWWManager>();
				}
			}
			return instance;
		}
	}

	List<WWWObject> m_listWait = new List<WWWObject>();
	WWWObject m_current;
	bool m_isRunning;
	int m_keyCount;

	public string LastWWWPrivateKey { get; private set; }

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static bool IsSuccessWWWObject(WWWObject wwwObject)
	{
		return wwwObject != null && wwwObject.www != null && string.IsNullOrEmpty(wwwObject.www.error);
	}

	public void LoadWWWAsync(string url, CallbackLoadComplete callback)
	{
		WWWObject obj = new WWWObject();
		obj.url = url;
		obj.callback = callback;
		obj.privateKey = (++m_keyCount).ToString();
		LastWWWPrivateKey = obj.privateKey;

		m_listWait.Add(obj);
		if (!m_isRunning)
			StartCoroutine(ProcessWWW());
	}

	/// <summary>
	/// Drops the request: a waiting one never starts, a running one is left unfinished.
	/// </summary>
	public void StopWWW(string privateKey)
	{
		m_listWait.RemoveAll(obj => obj.privateKey == privateKey);
		if (m_current != null && m_current.privateKey == privateKey)
			m_current = null;
	}

	public float GetCurrentProgress()
	{
		return m_current != null && m_current.www != null ? m_current.www.progress : 0.0f;
	}

	IEnumerator ProcessWWW()
	{
		m_isRunning = true;
		while (m_listWait.Count > 0)
		{
			WWWObject obj = m_listWait[0];
			m_listWait.RemoveAt(0);
			m_current = obj;
			obj.www = new WWW(obj.url);

			while (!obj.www.isDone && m_current == obj)
				yield return null;

			// Stopped while it ran.
			if (m_current != obj)
				continue;

			m_current = null;
			if (obj.callback != null)
				obj.callback(obj);
		}
		m_isRunning = false;
	}
}
