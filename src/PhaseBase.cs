using UnityEngine;

/// <summary>
/// One screen of the Game scene, switched by PhaseManager: Init once, then SetActive and
/// Enter/Leave on each change.
/// </summary>
public abstract class PhaseBase : MonoBehaviour {
	[System.Serializable]
	public class DefaultInfo {
		public AudioClip bgmAudioClip;
	}

	// PhaseManager plays bgmAudioClip after Enter, so a phase may change it in OnEnter.
	public DefaultInfo defaultInfo = new DefaultInfo();

	public void Init() {
		OnInit();
	}

	public void Enter() {
		OnEnter();
	}

	public void Leave() {
		OnLeave();
	}

	public void SetActive(bool is_active) {
		gameObject.SetActive(is_active);
	}

	public abstract void OnInit();
	public abstract void OnEnter();
	public abstract void OnLeave();
}
