/*
 * Runs the title screen: a loading gauge whose fill, percent label and end marker follow a 0–1
 * rate, a start button whose animation replays after each input animation, and a logo picked by
 * the current language. SetActivate shows the panel and hides the start and Facebook buttons while
 * a gauge is wanted, and EnableGauge toggles the gauge root that IsLoading reports.
 */
using UnityEngine;

public class PanelTitle : MonoBehaviour {

	[SerializeField] private GameObject objGaugeRoot;
	[SerializeField] private UISprite loadingGauge;
	[SerializeField] private UISprite m_sprTitleLogo;
	[SerializeField] private UILabel LabelState1;
	[SerializeField] private Transform transGaugeEnd;

	public GameObject btnStart;
	public bool IsLoading { get { return objGaugeRoot.activeSelf; } }

	public GameObject btnGuestLogin;
	public GameObject btnFacebookLogin;
	public UILabel LabelFBConnectState;

	private float gaugeWidth;
	private Animation aniBtn;
    
	// Use this for initialization
	void Awake() {
		btnStart.SetActive(false);
		// The gauge's starting x scale, used as its width when SetGauge places the end marker.
		gaugeWidth = loadingGauge.gameObject.transform.localScale.x;
		aniBtn = btnStart.GetComponent<Animation>();
		InputAni inputAni = btnStart.GetComponent<InputAni>();
		// When the button's InputAni finishes, OnResetBtnAni restarts the title button animation.
		inputAni.OnAniEnd = OnResetBtnAni;

		m_sprTitleLogo.spriteName = OptionManager.Instance.CurrentLanguageName == "Korean" ? "Title_Kor" : "Title_Global";
		m_sprTitleLogo.MakePixelPerfect();
    }

	void OnDestroy() {
		if (!GlobalUI.mWillDestroy) {
			GlobalUI.Instance.Clear();
		}
	}

	public void SetGauge(float rate, string state) {
		if (string.IsNullOrEmpty(state)) {
			LabelState1.text = string.Empty;
		} else {
			// state is a text key whose localized text is a format string given the rate as a
			// percent, so rate 0.42 fills it with 42.
			LabelState1.text = string.Format(KeyTextReader.Instance.Get(state), (rate * 100));
		}
		loadingGauge.fillAmount = Mathf.Clamp(rate, 0, 1);

		Vector3 pos = transGaugeEnd.localPosition;
		// Only the fill is clamped; the marker uses the raw rate, so gaugeWidth 400 and rate 0.5
		// put it at x 200.
		pos.x = gaugeWidth * rate;
		transGaugeEnd.localPosition = pos;
	}

	public void SetActivate(bool active_gauge) {
		gameObject.SetActive(true);
		btnStart.SetActive(!active_gauge);
		btnFacebookLogin.SetActive(!active_gauge);
	}

	public void EnableGauge(bool active_gauge) {
		objGaugeRoot.SetActive(active_gauge);
	}

	private void OnResetBtnAni() {
		aniBtn.Play("btnTitle", PlayMode.StopAll);
		aniBtn.enabled = true;
	}
}
