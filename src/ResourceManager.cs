using UnityEngine;
using System.IO;

/// <summary>
/// The resource patch: downloads the files the version check names into the cache folder, one
/// after another, and keeps the resource version they make up between runs.
/// </summary>
public class ResourceManager
{
	const string PREF_RESOURCE_VERSION = "ResourceVersion";

	static ResourceManager m_instance;

	public static ResourceManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new ResourceManager();
			return m_instance;
		}
	}

	string[] m_arrFileURL;
	int m_nextVersion;
	int m_doneCount;
	string m_currentKey;
	Defines.VoidDelegate m_onComplete;

	public int ResourceVersion
	{
		get { return PlayerPrefs.GetInt(PREF_RESOURCE_VERSION, 0); }
	}

	/// <summary>
	/// The share of the patch done, 0 to 1.
	/// </summary>
	public float PatchProcess
	{
		get
		{
			if (m_arrFileURL == null || m_arrFileURL.Length == 0)
				return 0.0f;
			float current = m_doneCount < m_arrFileURL.Length ? WWWManager.Instance.GetCurrentProgress() : 0.0f;
			return (m_doneCount + current) / m_arrFileURL.Length;
		}
	}

	public void ProcessPatch(GalnevexCommon.eServerType server_type, int resource_version, string[] arr_file_url, Defines.VoidDelegate on_complete)
	{
		m_arrFileURL = arr_file_url;
		m_nextVersion = resource_version;
		m_doneCount = 0;
		m_onComplete = on_complete;
		LoadNext();
	}

	void LoadNext()
	{
		if (m_doneCount < m_arrFileURL.Length)
		{
			WWWManager.Instance.LoadWWWAsync(m_arrFileURL[m_doneCount], OnLoaded);
			m_currentKey = WWWManager.Instance.LastWWWPrivateKey;
			return;
		}

		m_currentKey = null;
		PlayerPrefs.SetInt(PREF_RESOURCE_VERSION, m_nextVersion);
		if (m_onComplete != null)
			m_onComplete();
	}

	void OnLoaded(WWWManager.WWWObject wwwObject)
	{
		// A failed download is asked for again.
		if (WWWManager.IsSuccessWWWObject(wwwObject))
		{
			Directory.CreateDirectory(Application.temporaryCachePath);
			File.WriteAllBytes(CachePath(Path.GetFileName(wwwObject.url)), wwwObject.www.bytes);
			++m_doneCount;
		}
		LoadNext();
	}

	/// <summary>
	/// Starts the current download over, when it has stalled.
	/// </summary>
	public void MovedBackCurrentWWWObject()
	{
		if (string.IsNullOrEmpty(m_currentKey))
			return;

		WWWManager.Instance.StopWWW(m_currentKey);
		LoadNext();
	}

	public byte[] GetCacheData(string name)
	{
		string path = CachePath(name);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	/// <summary>
	/// Forgets the version, so the next version check patches everything again.
	/// </summary>
	public void ResetVersion()
	{
		PlayerPrefs.SetInt(PREF_RESOURCE_VERSION, 0);
	}

	string CachePath(string name)
	{
		return Path.Combine(Application.temporaryCachePath, name);
	}
}
