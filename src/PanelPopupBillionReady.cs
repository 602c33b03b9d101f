/*
 * Shows the pre-game popup for the Billion stage and starts the game from it. Show reads the
 * target stage's level data to fill the goal slots and chooses which play-cost display to show. It
 * also hooks item selection from PrepareItems and opens the panel through UIPopupPanelManager. The
 * play button checks stamina before registering the selected items and starting the game. Exit, or
 * the Escape key, slides the out-game UI back and closes the panel.
 */
using UnityEngine;

public class PanelPopupBillionReady : UIPopupDropAniPanel
{
    private const string ICON_MONEY = "window_game_start_condition_money_icon";
    private const string ICON_BLUE_MASS = "window_game_start_condition_cell_icon";

    #region Attribute

    [SerializeField]
    private UILabel labelStage;
    [SerializeField]
    private UILabel labelText;
    [SerializeField]
    private GoalItem[] goals;
    [SerializeField]
    private UIGridSort gridSort;
    [SerializeField]
    private GameObject btnPlay;
    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private PrepareItems prepareItems;
    [SerializeField]
    private GameObject objFreePlayDP;
    [SerializeField]
    private GameObject objNormalPlayDP;

    #endregion

    #region Initialize

    void Awake()
    {
        mLayerValue = 128;
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        UIEventListener.Get(btnPlay).onClick = OnClick;
        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    void Start()
    {
        labelStage.text = Localization.Localize("Billion_Stage");
        labelText.text = Localization.Localize("Popup_BillionReady_Text");
    }

    #endregion

    #region Public

    #region Events...

    protected override void OnDropEnd()
    {
        base.OnDropEnd();
    }

    #endregion

    /// <summary>
    /// billion_data may be null; then the goal slots keep whatever they last showed, and only the
    /// play displays, items and popup are refreshed.
    /// </summary>
    public void Show(BillionStageData billion_data)
    {
        bool is_played_billion = AccountManager.Instance.MainPlayer.isPlayedBillion;
        // Of the two displays, the free one shows before the first Billion play, and the normal
        // one shows after it only without a free pass; with both played and a free pass, neither
        // shows.
        objFreePlayDP.SetActive(!is_played_billion);
        objNormalPlayDP.SetActive(!AccountManager.Instance.IsHaveFreePass && is_played_billion);

        if (billion_data != null)
        {
            // Stage ids are one-based and level data is zero-based, so target_stage_id 3 reads
            // entry 2.
            StageJsonData json_data = InfoManager.Instance.GetBillionLevelData((int)(billion_data.target_stage_id - 1));
            var score_str = GlobalData.GetMoneyString(json_data.targetScore);
            string goal_text = string.Format(Localization.Localize("Outgame_Goal_Text_Time_Billion"), score_str);

            bool has_blue = false;
            // The tile goal is added as soon as any rollData entry is nonzero, so one nonzero
            // value is enough.
            for (int j = 0, jmax = json_data.rollData.Length; j < jmax; ++j)
            {
                if (json_data.rollData[j] != 0)
                {
                    has_blue = true;
                    break;
                }
            }


            // Slots fill from the front: money always takes slot 0 and the tile goal slot 1; with
            // three slots and no tile goal, slots 1 and 2 are cleared.
            int i = 0;
            goals[i++].Activate(ICON_MONEY, goal_text);
            if (has_blue)
            {
                goals[i++].Activate(ICON_BLUE_MASS, Localization.Localize("Outgame_Goal_Text_Tiles"));
            }

            for (int k = i, kmax = goals.Length; k < kmax; ++k)
            {
                goals[k].Clear();
            }

            
            // Reposition runs after slots are activated or cleared, so the grid lays out only the
            // current goals.
            gridSort.Reposition();
        }

        prepareItems.Activate(OnItemActivated, false);
        UIPopupPanelManager.Play(this);
    }

    public void UpdateData()
    {
        
    }

    public void Close()
    {
        OutGameUI.Instance.Slide(OutGameUI.SlideType.ReadyEnd);
        Out();
    }

    #endregion

    #region Callback

    #region Unity UI Event...

    private void OnClick(GameObject clicked)
    {
        if (clicked == btnPlay)
        {
            Defines.MainPlayerInfo player_info = AccountManager.Instance.MainPlayer;
            // A first Billion play, or a player with a free pass, skips the stamina check;
            // otherwise zero stamina shows a one-button message whose callback opens the shop, and
            // the game does not start.
            if (player_info.isPlayedBillion && !AccountManager.Instance.IsHaveFreePass && player_info.stamina.Value == 0)
            {
                PanelPopupMsg popup_msg = GlobalUI.Instance.PopupMsg;
                popup_msg.SetCallback(AreaManager.Instance.ProcessOpenShop, false);
                popup_msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Not_Enough_Stamina_Title"), Localization.Localize("Popup_Msg_Not_Enough_Stamina"));
                AudioResources.Instance.Play(Defines.SEType.NoHeart);
            }
            else
            {
                // Selected items are registered before ProcessStartGame so the game start sees
                // them.
                prepareItems.RegisterSelectedItems();
                AreaManager.Instance.ProcessStartGame(false);
            }
        }
        else if (clicked == btnExit)
        {
            Close();
        }
    }

    /// <summary>
    /// Selecting an item replaces the intro text with that item's description; an id with no cash
    /// item data is ignored, with no sound.
    /// </summary>
    private void OnItemActivated(int item_id)
    {
        CashItemData cash_data = InfoManager.Instance.GetCashItem(item_id);
        if (cash_data == null)
        {
            return;
        }
        labelText.text = cash_data.description;
        AudioResources.Instance.Play(Defines.SEType.CheckButton);
    }

    #endregion

    private void FixedUpdate()
    {
        if (isKeydownEscape())
        {
            OnClick(btnExit);
        }
    }

    #endregion
}
