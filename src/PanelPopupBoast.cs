/*
 * Shows a rank-up popup that sets the main player against the player just passed, for either a
 * normal score or a Billion lap time. Each Show overload records the boast type, rank and record
 * list, then fills the two player rows. It also fills the message when the passed player's info
 * resolves. Button listeners are attached in OnIn and removed in OnOut, and OnOut also drops the
 * records. The boast button checks the first record's uid for a block or a running cooldown and
 * then asks for confirmation through the shared message popup. Exit hands control back to the area
 * result process with a code taken from the boast type.
 */
using UnityEngine;

public class PanelPopupBoast : UIPopupDropAniPanel
{
    #region Attribute

    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private GameObject btnBoast;
    [SerializeField]
    private UILabel labelData;
    [SerializeField]
    private PlayerBoastItem upPlayer;
    [SerializeField]
    private PlayerBoastItem downPlayer;

    /// <summary>
    /// Set by Show and cleared in OnOut; the boast button reads its first element's uid.
    /// </summary>
    private Defines.RecordData[] mRecordData;
    private OutGameUI.BoastType mBoastType;
    private int mData;
    private string mTargetName;

    #endregion

    #region Property...

    public Defines.RecordData[] Records
    {
        get
        {
            return mRecordData;
        }
    }

    public string TargetName
    {
        get
        {
            return mTargetName;
        }
    }

    public OutGameUI.BoastType Type
    {
        get { return mBoastType; }
    }

    #endregion

    #region Initialize

    void Awake()
    {
        // btnBoast starts hidden, and this panel never shows it.
        mLayerValue = 65536;
        btnBoast.SetActive(false);
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        // Listeners are bound on each entry and unbound in OnOut, so clicks reach this panel only
        // while it is in.
        UIEventListener.Get(btnBoast).onClick = OnClick;
        UIEventListener.Get(btnExit).onClick = OnClick;

        AudioResources.Instance.Play(Defines.SEType.Map_Clap);
    }

    protected override void OnOut()
    {
        mRecordData = null;
        UIEventListener.Get(btnBoast).onClick = null;
        UIEventListener.Get(btnExit).onClick = null;
        base.OnOut();
    }

    #endregion

    #region Public

    public void Close()
    {
        if (!IsActivated())
        {
            return;
        }

        Out();
    }

    public void Show(int my_score, int my_rank, string down_uid, int down_score, int down_rank, Defines.RecordData[] data)
    {
        mBoastType = OutGameUI.BoastType.NormalScore;
        mData = my_rank;
        mRecordData = data;

        upPlayer.SetData(AccountManager.Instance.MainPlayer, my_score, my_rank);
        Defines.PlayerInfo player_info = AccountManager.Instance.GetPlayerInfo(down_uid);

        // On guest accounts an unknown uid is treated as an NPC whose name is looked up by that
        // uid.
        if(player_info == null && AccountManager.Instance.accountType == AccountManager.AccountType.eGuest)
        {
            player_info = new Defines.PlayerInfo();
            player_info.UID = down_uid;
            player_info.name = Localization.instance.Get("NPC_CodeName_" + player_info.UID);
            player_info.IsNPC = true;
        }

        // When no info resolves, the lower row, target name and message label keep their previous
        // values.
        if (player_info != null)
        {
            downPlayer.SetData(player_info, down_score, down_rank);
            mTargetName = player_info.name;
            labelData.text = string.Format(Localization.Localize("Popup_Boast_Rankup"), mTargetName);
        }
        UIPopupPanelManager.PlayPopup(this);
    }

    /// <summary>
    /// The lap-time overload has no guest NPC fallback, so an unknown uid leaves the lower row
    /// unchanged.
    /// </summary>
    public void Show(float my_laptime, int my_rank, string down_uid, float down_laptime, int down_rank, Defines.RecordData[] data)
    {
        mBoastType = OutGameUI.BoastType.BillionLapTime;
        mData = my_rank;
        mRecordData = data;

        upPlayer.SetData(AccountManager.Instance.MainPlayer, my_laptime, my_rank);
        Defines.PlayerInfo player_info = AccountManager.Instance.GetPlayerInfo(down_uid);

        if (player_info != null)
        {
            downPlayer.SetData(player_info, down_laptime, down_rank);
            mTargetName = player_info.name;
            string text = Localization.Localize("Popup_Boast_Rankup");
            labelData.text = string.Format(text, mTargetName);
        }
        UIPopupPanelManager.PlayPopup(this);

    }

    #endregion
    #region Callback

    #region Unity UI Event...

    private void OnClick(GameObject clicked)
    {
        if (btnBoast == clicked)
        {
            if (mBoastType == OutGameUI.BoastType.NormalScore)
            {
                // Both boast types target the uid of the first record; only the billion flag
                // differs.
                BoastByKakao(false, Records[0].uid);
            }
            else if (mBoastType == OutGameUI.BoastType.BillionLapTime)
            {
                BoastByKakao(true, Records[0].uid);
            }
        }
        else if (btnExit == clicked)
        {
            Out();
            // The exit code is 0 for a normal score boast and 1 for a lap-time boast.
            AreaManager.Instance.ExeResultProcess(mLayerValue, mBoastType == OutGameUI.BoastType.NormalScore ? 0 : 1);
        }
    }

    #endregion

    /// <summary>
    /// Returns 1 for a blocked player and 2 while endTimeBoast is still in the future; for example,
    /// 90 s remaining returns 2. It returns 0 when a boast may be sent.
    /// </summary>
    private int CheckValidBoastData(string uid)
    {
        Defines.PlayerInfo player_info = AccountManager.Instance.GetPlayerInfo(uid);
        // The block check comes before the cooldown check, so a blocked player with a running
        // cooldown gets 1.
        if (AccountManager.Instance.IsBlockedPlayer(player_info)) { return 1; }

        double kakao_remaining_time = (player_info.endTimeBoast - System.DateTime.Now).TotalSeconds;
        if (kakao_remaining_time > 0) { return 2; }

        return 0;
    }

    public void BoastByKakao(bool is_billion, string uid)
    {
        // A null or empty uid returns silently, without any message.
        if (string.IsNullOrEmpty(uid)) { return; }

        int is_valid_data = CheckValidBoastData(uid);
        if (is_valid_data > 0)
        {
            if (is_valid_data == 1)
            {
                PanelPopupMsg popup_msg_block = GlobalUI.Instance.PopupMsg;
                // Clear runs before Show, so a callback left on the shared popup does not fire for
                // this notice.
                popup_msg_block.Clear();
                popup_msg_block.Show(PanelPopupMsg.PopupMsgType.OneButton,
                                    Localization.Localize("Popup_KakaoMessage_Block_Title"),
                                    Localization.Localize("Popup_Boast_Block"));
            }
            else if (is_valid_data == 2)
            {
                PanelPopupMsg popup_msg_cooltime = GlobalUI.Instance.PopupMsg;
                popup_msg_cooltime.Clear();
                popup_msg_cooltime.Show(PanelPopupMsg.PopupMsgType.OneButton,
                                        Localization.Localize("Popup_KakaoMessage_Cooltime_Title"),
                                        Localization.Localize("Popup_KakaoMessage_Cooltime"));
            }
            return;
        }


        string uName = AccountManager.Instance.GetPlayerInfo(uid).name;
        PanelPopupMsg popup_msg = GlobalUI.Instance.PopupMsg;

        // The confirm callback is chosen by is_billion and gets the uid as its argument.
        if (false == is_billion)
        {
            popup_msg.SetCallback(OnSendKakaoMsgNormal, uid);
        }
        else
        {
            popup_msg.SetCallback(OnSendKakaoMsgBillion, uid);
        }

        popup_msg.Show(PanelPopupMsg.PopupMsgType.TwoButton
                     , Localization.Localize("Popup_Msg")
                     , string.Format(Localization.Localize("Popup_Msg_Send_KaKaoMessage"), uName));
    }

    void OnSendKakaoMsgNormal(string uid)
    {
    }

    void OnSendKakaoMsgBillion(string uid)
    {
    }

    private void OnKakaoCallback()
    {
    }

    private void FixedUpdate()
    {
        if (isKeydownEscape())
        {
            OnClick(btnExit);
        }
    }

    #endregion
}
