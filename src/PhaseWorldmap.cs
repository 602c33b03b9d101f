/*
 * World map phase that hides its objects on init and leave and shows them on enter. Enter starts
 * AreaManager activation as a coroutine, telling it whether play was the previous phase, and sends
 * a lobby analytics event; leave clears out-game UI and areas.
 */
using UnityEngine;

public class PhaseWorldmap : PhaseBase {
	[SerializeField] private GameObject[] objWorldmaps;
	
	public override void OnInit() {
		ActivateGameEnvs(false);
	}

	public override void OnEnter() {
		ActivateGameEnvs(true);
		// Correct here because PhaseManager sets LastPhase before calling Enter.
		bool is_returned_from_play = (PhaseManager.Instance.LastPhase == CommonDefine.Phase.Play);
		StartCoroutine(AreaManager.Instance.Activate(is_returned_from_play));
        CommonDefine.SendGoogleAnalyticsEvent("Enter", "Lobby");
	}
	
	public override void OnLeave() {
		OutGameUI.Instance.Clear();
		AreaManager.Instance.Clear();
		
		ActivateGameEnvs(false);
	}
	
	private void ActivateGameEnvs(bool is_active) {
		for(int i=0; i<objWorldmaps.Length; ++i) {
			objWorldmaps[i].SetActive(is_active);
		}
	}
}
