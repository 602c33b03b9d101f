/*
 * Bottom navigation bar. The mail, map and settings buttons open AreaManager shortcuts, and the
 * more button signs in to Google Play Games before showing the game-center popup. While enabled,
 * it subscribes to the login event and refreshes the new-mail badge every second. SlideNormal
 * plays the bar's slide animation.
 */
using UnityEngine;

public class OutGameBottom : MonoBehaviour
{
    [SerializeField] private Animation aniNormal;
    
    [SerializeField] private GameObject m_BtnMail;
    [SerializeField] private GameObject m_BtnMap;
    [SerializeField] private GameObject m_BtnSetting;
    [SerializeField] private GameObject m_BtnMore;
    [SerializeField] private GameObject m_objMailNew;

    [SerializeField] private UISprite m_sprMoreIcon;
    [SerializeField] private UILabel m_strMore;

    private GameObject cachedNormal;
    
    private bool mIsNormalIn = false;

    private void Awake()
    {
        cachedNormal = aniNormal.gameObject;
        
        CommonDefine.AddClickEventListener(m_BtnMail, onClickMail);
        CommonDefine.AddClickEventListener(m_BtnMap, onClickMap);
        CommonDefine.AddClickEventListener(m_BtnSetting, onClickSetting);
        CommonDefine.AddClickEventListener(m_BtnMore, onClickMore);
    }

    private void OnEnable()
    {
        m_objMailNew.SetActive(AccountManager.Instance.MainPlayer.isHaveMessage);

        // Paired with the removal in OnDisable, so the handler is attached only while the bar is
        // enabled.
        GooglePlayGame.Instance.loginComplete += loginGpgComplete;
        m_sprMoreIcon.spriteName = "navigation_button_featured_1";

        // The first refresh comes after one second. OnEnable has already set the badge above.
        InvokeRepeating("UpdateBottom", 1.0f, 1.0f);
    }


    private void OnDisable()
    {
        GooglePlayGame.Instance.loginComplete -= loginGpgComplete;
        CancelInvoke("UpdateBottom");
    }
    
    private void loginGpgComplete(bool bSuccess)
    {
        // Stored whether the login succeeded or failed.
        PlayerPrefs.SetInt("GameCenterLoginComplete", 1);

        if (bSuccess)
        {
            GooglePlayGame.Instance.Authenticating = false;
            GooglePlayGame.Instance.UpdataGpgAllData();
            ShowPopupGameCenter();
        }
        else
        {
            GooglePlayGame.Instance.Authenticating = false;
        }
    }

    private void ShowPopupGameCenter()
    {
        PanelPopupGameCenter popup = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.GameCenter) as PanelPopupGameCenter;
        popup.Show();
        
    }
    
    public float SlideNormal(bool is_in)
    {
        // Returns 0 without animating when already in the requested state. Otherwise it returns
        // the clip length so callers can wait for it.
        if (mIsNormalIn == is_in) return 0f;
        mIsNormalIn = is_in;
        
        // 진입 ( SlideInBottom 애니메이션 => Forward로 플레이)
        if (is_in)
        {
            cachedNormal.SetActive(true);
            ActiveAnimation.Play(aniNormal, "SlideInBottom", AnimationOrTween.Direction.Forward);
        }
        // 진출
        else
        {
            // Sliding out plays the same clip in reverse and leaves the object active.
            ActiveAnimation.Play(aniNormal, "SlideInBottom", AnimationOrTween.Direction.Reverse);
        }
        
        // 몇 초 후 사라질지 return
        return aniNormal["SlideInBottom"].length;    
    }
    
    private void UpdateBottom()
    {
        m_objMailNew.SetActive(AccountManager.Instance.MainPlayer.isHaveMessage);
    }

    private void onClickMail(GameObject go)
    {
        AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Mail);
    }

    private void onClickMap(GameObject go)
    {
        AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Ranking);
    }

    private void onClickSetting(GameObject go)
    {
        AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Config);
    }

    private void onClickMore(GameObject go)
    {
        // Removing before adding keeps a single subscription even though OnEnable has already
        // added one.
        GooglePlayGame.Instance.loginComplete -= loginGpgComplete;
        GooglePlayGame.Instance.loginComplete += loginGpgComplete;
        if (!GooglePlayGame.Instance.Authenticated)
        {
            GooglePlayGame.Instance.Authenticate();
        }
        else
        {
            ShowPopupGameCenter();
        }
    }
}
