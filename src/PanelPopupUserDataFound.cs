/*
 * Popup shown when existing user data is found for an account, offering to load it or cancel. It
 * branches on whether the active scene is named "Title". In that scene, text comes from
 * KeyTextReader and actions go to the TitleScene reference. In other scenes, text comes from
 * Localization and actions go to AccountManager and LoginManager. Load does not act at once: it
 * opens a two-button PopupMsg whose callback runs OnPressLoad. Cancel clears the temporary UID,
 * fires and clears a one-shot static callback, then closes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PanelPopupUserDataFound : UIPopupDropAniPanel
{
    [SerializeField]
    private GameObject m_btnCancel;
    [SerializeField]
    private GameObject m_btnLoad;
    public TitleScene m_titleScene;
    [SerializeField]
    private UILabel m_labelText;

    string strUId = string.Empty;

    /// <summary>
    /// Static, so it outlives any instance; OnPressCancel invokes it once and resets it to null, so
    /// a caller must register again before each cancel.
    /// </summary>
    public static deligateCancelCallback onClickCancel = null;
    public delegate void deligateCancelCallback();

    void Awake()
    {
        UIEventListener.Get(m_btnCancel).onClick = OnClick;
        UIEventListener.Get(m_btnLoad).onClick = OnClick;
        // Layer value with bits 27 and 1 both set.
        mLayerValue = 1 << 27 | 1 << 1;
    }

    void Start()
    {

    }

    void onEnable()
    {
    }

    void OnDisable()
    {
    }

    #region State
    public void Show(int lastPlayedStage,string strNickName)
    {
        initData(lastPlayedStage,strNickName);
        UIPopupPanelManager.PlayPopup(this);
    }
    public void initData(int lastPlayedStage, string strNickName)
    {
        
		// The text is formatted with lastPlayedStage as its argument.
		string contents = null;

        // The Title scene resolves the same key through KeyTextReader instead of Localization.
        if(SceneManager.GetActiveScene().name == "Title")
        {
            contents = KeyTextReader.Instance.Get("Login_FB_Connect_Check", lastPlayedStage);
        }
        else
        {
            contents = Localization.instance.Get("Login_FB_Connect_Check", lastPlayedStage);
        }
        
        m_labelText.text = contents;
    }

    void OnClick(GameObject clicked)
    {
        if (clicked == m_btnCancel)
        {
            OnPressCancel();
        }
        else if (clicked == m_btnLoad)
        {
            string strTitle;
            string strContents;

            if (SceneManager.GetActiveScene().name == "Title")
            {
                strTitle = KeyTextReader.Instance.Get("Login_FB_Connect_Load_Title");
                strContents = KeyTextReader.Instance.Get("Login_FB_Connect_Load");
            }
            else
            {
                strTitle = Localization.Localize("Login_FB_Connect_Load_Title");
                strContents = Localization.Localize("Login_FB_Connect_Load");
            }

            PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
            // The callback is set before Show so that confirming in the message popup runs
            // OnPressLoad; this popup is not closed at this point.
            popup.SetCallback(OnPressLoad);
            popup.Show(PanelPopupMsg.PopupMsgType.TwoButton, strTitle, strContents);
        }
    }
    void OnPressCancel()
    {
        // The temporary UID is reset to 0 in both scene branches before the scene-specific cancel
        // runs.
        AccountManager.Instance.SetTempUID(0);

        if(SceneManager.GetActiveScene().name.Equals("Title"))
        {
            m_titleScene.OnPressCancel();
        }
        else
        {
            AccountManager.Instance.SetAccountChangeTerminated(true);
            LoginManager.Instance.FacebookLogout();
        }
        if (onClickCancel != null)
        {
            onClickCancel();
            onClickCancel = null;
        }
        Out();
    }
    void OnPressOverwrite()
    {
        if (SceneManager.GetActiveScene().name.Equals("Title"))
        {
            m_titleScene.OnPressOverwrite();
        }
        else
        {
            InputManager.Instance.Activate(false);
            LoginManager.Instance.OnPressOverwrite();
        }

        gameObject.SetActive(false);
    }
    void OnPressLoad()
    {
        if (SceneManager.GetActiveScene().name.Equals("Title"))
        {
            m_titleScene.OnPressLoad();
        }
        else
        {
            InputManager.Instance.Activate(false);
            LoginManager.Instance.OnPressLoad();
        }

        // Deactivates the object directly instead of calling Out as the cancel path does.
        gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Sets isEnabled on the UIButton of the given object, so the object must carry a UIButton.
    /// </summary>
    public void SetButtonEnable(GameObject go,bool bEnable)
    {
        UIButton button = go.GetComponent<UIButton>();
        button.isEnabled = bEnable;
    }

    void FixedUpdate()
    {
        if( isKeydownEscape() )
        {
            // Escape is handled as a press of Cancel.
            OnClick(m_btnCancel);
        }
    }
}
