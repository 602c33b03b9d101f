using UnityEngine;

/// <summary>
/// The player's options, kept in PlayerPrefs. The switches are stored as "True"/"False", the form
/// TitleScene reads "SetBgm" in; a missing key counts as on.
/// </summary>
public class OptionManager
{
	private static OptionManager m_instance = null;

	// Indexed by CurrentLanguage; the same order as TitleScene.SetNationLanguage.
	private static readonly string[] s_languageNames = { "English", "Spanish", "Korean", "German", "French" };

	public string strOnName = "option_on";
	public string strOffName = "option_off";
	/// <summary>
	/// The current phase's music, set by PhaseManager, so turning music on can start it.
	/// </summary>
	public AudioClip bgmClip;

	public int CurrentLanguage { get; private set; }
	public string CurrentLanguageName { get { return s_languageNames[CurrentLanguage]; } }
	public bool IsBgm { get; private set; }
	public bool isEffect { get; private set; }
	public bool isAlarm { get; private set; }

	public static OptionManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new OptionManager();
			}
			return m_instance;
		}
	}

	private OptionManager()
	{
		CurrentLanguage = PlayerPrefs.GetInt("CurrentLanguage", 0);
		IsBgm = PlayerPrefs.GetString("SetBgm") != "False";
		isEffect = PlayerPrefs.GetString("SetEffect") != "False";
		isAlarm = PlayerPrefs.GetString("SetAlarm") != "False";
	}

	public void SetLanguage(int language)
	{
		CurrentLanguage = language;
		PlayerPrefs.SetInt("CurrentLanguage", language);
	}

	/// <summary>
	/// Off mutes the music channels; on starts bgmClip when it is not already playing.
	/// </summary>
	public void SetBgm(bool is_on, float volume)
	{
		IsBgm = is_on;
		PlayerPrefs.SetString("SetBgm", is_on.ToString());

		if (is_on && !AudioManager.Instance.IsPlaying(bgmClip))
		{
			AudioManager.Instance.PlayAudioClip(bgmClip, true, false, volume);
		}
		else
		{
			AudioManager.Instance.BGAOnOff(is_on, volume);
		}
	}

	public void SetEffect(bool is_on, float volume)
	{
		isEffect = is_on;
		PlayerPrefs.SetString("SetEffect", is_on.ToString());
		AudioManager.Instance.EffectOnOff(is_on, volume);
	}

	public void SetAlarm(bool is_on)
	{
		isAlarm = is_on;
		PlayerPrefs.SetString("SetAlarm", is_on.ToString());
	}
}
