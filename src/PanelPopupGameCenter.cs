/*
 * Offers the achievement and leaderboard screens through GooglePlayGame and closes on the exit
 * button or the escape key.
 */
using UnityEngine;

public class PanelPopupGameCenter : UIPopupDropAniPanel {

    [SerializeField]
    private GameObject m_btnExit = null;

    [SerializeField]
    private GameObject m_btnAchievement = null;

    [SerializeField]
    private GameObject m_btnLeaderboard = null;

    [SerializeField]
    private UILabel m_strTitle = null;

	// Use this for initialization
	void Awake () {
        base.mLayerValue = 134217731;
        CommonDefine.AddClickEventListener(m_btnExit, onClickExit);
        CommonDefine.AddClickEventListener(m_btnAchievement, onClickAchievement);
        CommonDefine.AddClickEventListener(m_btnLeaderboard, onClickLeaderboard);
	}
	
	void Start () {
	
	}

    void OnEnable()
    {
        // The title is localized and an analytics event is sent every time the panel becomes
        // enabled.
        m_strTitle.text = Localization.Localize("Googleplay_Popup_Title");

        CommonDefine.SendGoogleAnalyticsEvent("Enter", "GooglePlay");
    }
    void OnDisable()
    {
    }

    public void Show()
    {
        UIPopupPanelManager.PlayPopup(this);
    }

    void onClickExit(GameObject go)
    {
        Out();
    }

    void onClickAchievement(GameObject go)
    {
        // Does nothing unless the player is authenticated; the leaderboard button works the same
        // way.
        if(GooglePlayGame.Instance.Authenticated)
        {
            GooglePlayGame.Instance.ShowAchievementsUI();
        }
    }

    void onClickLeaderboard(GameObject go)
    {
        if(GooglePlayGame.Instance.Authenticated)
        {
            GooglePlayGame.Instance.ShowLeaderboardUI();
        }
    }

    void FixedUpdate()
    {
        // Checked each physics step; escape closes the popup like the exit button.
        if(isKeydownEscape())
        {
            onClickExit(m_btnExit);
        }
    }
}
