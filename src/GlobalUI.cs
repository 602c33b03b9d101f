/*
 * A persistent UI singleton that owns two popups, a text message and an image message, which Init
 * creates under the object tagged "Respawn". The first instance survives scene loads and any later
 * one destroys itself. It also resets the game to the Title scene, optionally after a delay and
 * with removal of the stored player UID.
 */
using UnityEngine;

public class GlobalUI : MonoBehaviour
{
    /// <summary>
    /// Set on application quit, so other code can tell shutdown apart from ordinary destruction.
    /// </summary>
    public static bool mWillDestroy = false;
    /// <summary>
    /// Counts every GlobalUI that has run Awake; only the one that got index 0 is kept.
    /// </summary>
    private static int count = 0;
    void OnApplicationQuit()
    {
        mWillDestroy = true;
        UILabel._isRuntime = false;
    }

    private static GlobalUI instance = null;
    public static GlobalUI Instance
    {
        get
        {
            // Finds an existing GlobalUI, or creates a GameObject with one, whose Awake then runs
            // the keep-or-destroy check.
            if (null == instance)
            {
                instance = FindObjectOfType(typeof(GlobalUI)) as GlobalUI;
                if (null == instance)
                {
                    GameObject go = new GameObject("GlobalUI");
                    instance = go.AddComponent<GlobalUI>();
                }
            }

            return instance;
        }
    }

    private int index;

    void Awake()
    {
        UILabel._isRuntime = true;

        index = count;
        ++count;
        // Each later copy, such as one placed in a scene loaded again, destroys itself.
        if (index == 0)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private PanelPopupMsg panelMsg;
    public PanelPopupMsg PopupMsg
    {
        get
        {
            return panelMsg;
        }
    }

    private PanelPopupImgMsg panelImgMsg;
    public PanelPopupImgMsg PopupImgMsg
    {
        get
        {
            return panelImgMsg;
        }
    }

    public void Init()
    {
        GameObject rootOBJ = GameObject.FindGameObjectWithTag("Respawn");
        // Without a "Respawn" root the popups stay null.
        if (null == rootOBJ)
            return;

        //--Message
        GameObject panelMsgOBJ = NGUITools.AddChild(rootOBJ, Resources.Load("Panel/PanelPopupMsg") as GameObject);
        // The message popup is moved to z -200, and both popups start inactive.
        panelMsgOBJ.transform.localPosition = new Vector3(0f, 0f, -200f);
        this.panelMsg = panelMsgOBJ.GetComponent<PanelPopupMsg>();
        panelMsgOBJ.SetActive(false);

        //--Image Message
        panelMsgOBJ = NGUITools.AddChild(rootOBJ, Resources.Load("Panel/PanelPopupImgMsg") as GameObject);
        this.panelImgMsg = panelMsgOBJ.GetComponent<PanelPopupImgMsg>();
        panelMsgOBJ.SetActive(false);
    }

    /// <summary>
    /// Drops the popup references without destroying the objects.
    /// </summary>
    public void Clear()
    {
        this.panelMsg = null;
        this.panelImgMsg = null;
    }

    public bool IsActivated()
    {
        // Requires Init to have created both popups.
        return panelMsg._activeSelf || panelImgMsg._activeSelf;
    }

    public void ShowMessagebox(PanelPopupMsg.PopupMsgType type, string strTitle, string strContent, Defines.VoidDelegate callback, Defines.VoidDelegate cancleCallback = null)
    {
        // Uses the singleton's popup and clears it before the new callbacks are set.
        PanelPopupMsg popupWindow = GlobalUI.Instance.PopupMsg;
        popupWindow.Clear();

        popupWindow.SetCallback(callback);
        popupWindow.SetCancelCallback(cancleCallback);
        popupWindow.Show(type, strTitle, strContent);
    }

    //--Invoke callback
    private bool m_isResetUID = false;
    private void ResetSceneInvoke()
    {
        TitleScene.s_LogInSuccess = false;
        GCMManager.DeviceClear();

        // The stored UID is removed only when requested.
        if(m_isResetUID)
            AccountManager.Instance.RemovePlayerUID();
        AudioManager.Instance.StopBGA();

        if (null != PhaseManager.Instance)
        {
            PhaseManager.Instance.Closed();
        }

        Application.LoadLevel("Title");
    }

    /// <summary>
    /// Called UID.
    /// </summary>
    /// <param name="isResetUID">true : UID remove</param>
    /// <param name="iTime">call한 위치에서 몇초 후에 </param>
    public void OnResetScene(bool isResetUID = true, float iTime = 0f)
    {
        m_isResetUID = isResetUID;

        // With a positive delay, input is turned off first so nothing can be pressed before the
        // reset runs; a zero or negative delay resets at once.
        if (iTime > 0f)
        {
            if (InputManager.Instance != null)
                InputManager.Instance.Activate(false);

            Invoke("ResetSceneInvoke", iTime);
        }
        else
        {
            ResetSceneInvoke();
        }
    }
}
