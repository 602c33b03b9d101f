/*
 * Fills one mailbox message row from a MessageData. SetData first shows the sender photo or the
 * placeholder sprite, then picks the title, body and button text by event type, or by payment type
 * when no event case matches. It then applies the character sprite for system senders and, for
 * limited messages, starts a countdown that refreshes every 30 seconds. Photos come from a cache
 * under persistentDataPath/profile or from an async WWWManager download, which
 * saveProfileImageToLocal writes back to that cache. m_ProfileURL is shared between setPhoto and
 * the download callback so that a late download for a reused row is dropped.
 */
using System.Text;
using System.IO;
using System;
using Defines;
using UnityEngine;

public class MsgboxMessageItem : MonoBehaviour
{
    private const string FreePassName = "운영자로부터";
    /// <summary>
    /// Sender uid that, like the literal "BuyCashItem" in isDefaultID, marks a system message. Such
    /// rows show objDefault and get the character sprite chosen in SetData.
    /// </summary>
    private const string DEFAULT_UID = "GM";
    
    [SerializeField] private UILabel 	labelTitle;
	[SerializeField] private UILabel 	labelData;
	[SerializeField] private UILabel	labelBtn;
    [SerializeField] private UILabel    labelTime;
    [SerializeField] private GameObject btnOk;
    
    // 관리자 사진 때문에 추가
    [SerializeField] private UITexture  texPhoto;
    /// <summary>
    /// Active only when isDefaultID accepts the message's uid.
    /// </summary>
    [SerializeField] private GameObject objDefault;
    /// <summary>
    /// Placeholder shown instead of texPhoto when no photo is available. For system senders its
    /// sprite name is also replaced by the one SetData chooses.
    /// </summary>
    [SerializeField] private UISprite   sprDefault;
    /// <summary>
    /// Receives mMsgData when the button is clicked. It is null before SetData and after Clear, and
    /// then a click does nothing.
    /// </summary>
    private PanelPopupMsgBox.VoidMsgDelegate mCallback;
    /// <summary>
    /// Also read by IvkUpdateTime for the expiration time, so the countdown must be cancelled
    /// before this is cleared.
    /// </summary>
    private MessageData mMsgData;
    // 관리자 사진 때문에 추가
    private string m_uid;
    /// <summary>
    /// URL of the photo requested last. A download callback applies its texture only while this
    /// still equals the URL it was started for, so an older image cannot overwrite the row's
    /// current one.
    /// </summary>
    private string m_ProfileURL;

   	private void Awake()
   	{
   		// btnOk may be left unassigned, and then the row has no click handling. Assigning onClick
   		// replaces any handler set before.
   		if(btnOk != null) UIEventListener.Get(btnOk).onClick = OnBtnClicked;
   	}
    
    public void Clear()
    {
        // Stops the countdown first, so the repeating invoke never runs after mMsgData is set to
        // null below.
        CancelInvoke("IvkUpdateTime");

        texPhoto.mainTexture = null;
        // With the URL cleared, a download still in flight for the old message no longer matches
        // and is ignored when it completes.
        m_ProfileURL = null;
        SetPhoto(null);
        mCallback = null;
        mMsgData = null;
    }
    
    /// <summary>
    /// Exact, case-sensitive match against the two system uids. A null or any other uid gives
    /// false.
    /// </summary>
    private bool isDefaultID(string strUID)
    {
        if ( strUID == DEFAULT_UID )
            return true; 
        else if( strUID == "BuyCashItem" )
            return true;
        return false;
    }
    
    /// <summary>
    /// Binds one message to the row. The photo state is set first, the event switch then sets the
    /// texts and may change the photo and the sprite, and the default sprite and expiry timer are
    /// applied last. Labels that a branch does not set keep whatever text they held before.
    /// </summary>
    public void SetData(MessageData data, PanelPopupMsgBox.VoidMsgDelegate callback )
    {
        mCallback = callback;
        mMsgData = data;
        m_uid = data.uid;
        // Reset before any setPhoto call, so a pending download from the row's previous use stops
        // matching.
        m_ProfileURL = null;

        // Null when the uid is not a known player, as for system and NPC senders. Every branch
        // below checks it before reading the name.
        Defines.PlayerInfo sender_player = AccountManager.Instance.GetPlayerInfo(data.uid);
        // May be null. Item names then fall back to "???".
        CashItemData itemdata = InfoManager.Instance.GetCashItem(data.item_id);
        // A sender with a photo URL gets texPhoto shown and the placeholder hidden. Without one,
        // the placeholder is shown and the texture hidden.
        if( sender_player != null && string.IsNullOrEmpty( sender_player.photoURL ) == false )
        {
            setPhoto( sender_player.photoURL );
            sprDefault.gameObject.SetActive(false);
            texPhoto.gameObject.SetActive(true);
        }
        else
        {
            sprDefault.gameObject.SetActive(true);
            texPhoto.gameObject.SetActive(false);
            SetPhoto(null);
        }

        bool isDefault = isDefaultID(data.uid);
        objDefault.SetActive(isDefault);

        // Sprite used for system senders. It stays the first character unless a case below picks
        // another.
        string spriteName = "ranking_character1";
        // Each case sets the title, body and button label. Event types not listed fall to default,
        // which chooses the text by payment type alone.
        switch (data.event_type)
        {
			case PuzzleCommon.eEventType.eEventType_RequestStaminaChoking :
				labelTitle.text = Localization.Localize("Popup_Msgbox_Need_Heart");
				StringBuilder head_Heartbuilder = new StringBuilder();
				// The "user" name prefix is added only for a known sender. Otherwise the body is
				// just the request text.
				if(sender_player != null) head_Heartbuilder.AppendFormat(Localization.Localize("Popup_Msgbox_User"), sender_player.name );
				head_Heartbuilder.Append(Localization.Localize("Popup_Msgbox_Need_Heart_Data"));
				labelData.text = head_Heartbuilder.ToString();
				labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Present");
            break;
            
            case PuzzleCommon.eEventType.eEventType_RequestUnLockStage :
                labelTitle.text = Localization.Localize("Popup_Msgbox_Need_Key");
                StringBuilder headKeybuilder = new StringBuilder();
                if (sender_player != null) headKeybuilder.AppendFormat(Localization.Localize("Popup_Msgbox_User"), sender_player.name);
				headKeybuilder.Append( Localization.Localize("Popup_Msgbox_Need_Key_Data") );
				labelData.text = headKeybuilder.ToString();
				labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Present");
			break;

            // The four NPC overtake cases differ only in the NPC name key and the sprite number.
            // The body is formatted with the NPC name, item_count and the cash name.
            case PuzzleCommon.eEventType.eEventType_BillionNpc1OverTake:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data"), Localization.Localize("NPC_NAME_1"), data.item_count, Localization.Localize("Cash_Name"));                
                spriteName = "ranking_character1";
                break;

            case PuzzleCommon.eEventType.eEventType_BillionNpc2OverTake:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data"), Localization.Localize("NPC_NAME_2"), data.item_count, Localization.Localize("Cash_Name"));
                spriteName = "ranking_character2";
                break;

            case PuzzleCommon.eEventType.eEventType_BillionNpc3OverTake:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data"), Localization.Localize("NPC_NAME_3"), data.item_count, Localization.Localize("Cash_Name"));
                spriteName = "ranking_character3";
                break;

            case PuzzleCommon.eEventType.eEventType_BillionNpc4OverTake:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data"), Localization.Localize("NPC_NAME_4"), data.item_count, Localization.Localize("Cash_Name"));
                spriteName = "ranking_character4";
                break;

            // High-rank rewards pass the rank (1, 2 or 3) as the first format argument, followed
            // by the item name and item_count.
            case PuzzleCommon.eEventType.eEventType_BillionHighRank_1:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                // An item name that contains "Code" is treated as a localization key and
                // localized. Any other name is shown as stored, and a missing item is shown as
                // "???".
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data2"), 1, itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???", data.item_count);
                spriteName = "ranking_character1";
                break;

            case PuzzleCommon.eEventType.eEventType_BillionHighRank_2:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data2"), 2, itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???", data.item_count);
                spriteName = "ranking_character2";
                break;

            case PuzzleCommon.eEventType.eEventType_BillionHighRank_3:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Stage");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Stage_Data2"), 3, itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???", data.item_count);
                spriteName = "ranking_character3";
                break;

            case PuzzleCommon.eEventType.eEventType_DeliverUnLockKey:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Get_Key");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                StringBuilder strHistoryItem = new StringBuilder();
                if (sender_player != null) strHistoryItem.AppendFormat(Localization.Localize("Popup_Msgbox_User"), sender_player.name);
                strHistoryItem.Append( Localization.Localize("Popup_Msgbox_Get_Key_Data") );
				labelData.text = strHistoryItem.ToString();
            break;

            // The three purchase events share one text. Only the reward name differs, chosen by
            // payment type.
            case PuzzleCommon.eEventType.eEventType_BuyCashItem:
            case PuzzleCommon.eEventType.eEventType_BuyItem:
            case PuzzleCommon.eEventType.eEventType_BuyStamina:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                // Stays "???" when the payment type is none of the four handled below.
                string paymenttype = "???";
                switch (data.payment_type)
                {
                    case PuzzleCommon.ePaymentType.ePaymentType_Stamina: paymenttype = Localization.Localize("Stamina_Name"); break;
                    case PuzzleCommon.ePaymentType.ePaymentType_CashMoney: paymenttype = Localization.Localize("Cash_Name"); break;
                    case PuzzleCommon.ePaymentType.ePaymentType_SocialPoint: paymenttype = Localization.Localize("SocialPoint_Name"); break;
                    case PuzzleCommon.ePaymentType.ePaymentType_ExpendItem: paymenttype = itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???"; break;
                }
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Data"), paymenttype, data.item_count);
            break;
            
            // Event rewards use the same body format as purchases but a different title.
            case PuzzleCommon.eEventType.eEventType_LottoReward:
            case PuzzleCommon.eEventType.eEventType_TimeEvent_Login:
            case PuzzleCommon.eEventType.eEventType_TimeEvent_PlayCount:
            case PuzzleCommon.eEventType.eEventType_StageScratchReward:
            case PuzzleCommon.eEventType.eEventType_ScratchReward:
            case PuzzleCommon.eEventType.eEventType_CrossPromotion:
                labelTitle.text = Localization.Localize("Popup_Msgbox_Event_Title");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                string eventPaymentType = "???";
                switch (data.payment_type)
                {
                    case PuzzleCommon.ePaymentType.ePaymentType_Stamina: eventPaymentType = Localization.Localize("Stamina_Name"); break;
                    case PuzzleCommon.ePaymentType.ePaymentType_CashMoney: eventPaymentType = Localization.Localize("Cash_Name"); break;
                    case PuzzleCommon.ePaymentType.ePaymentType_SocialPoint: eventPaymentType = Localization.Localize("SocialPoint_Name"); break;
                    case PuzzleCommon.ePaymentType.ePaymentType_ExpendItem: eventPaymentType = itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???"; break;
                }
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Data"), eventPaymentType, data.item_count);
            break;

			case PuzzleCommon.eEventType.eEventType_FirstPurchaseBonus:
				labelTitle.text = Localization.Localize("Popup_Msgbox_FirstPurchase_Title");
				labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
				labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Data"), itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???", data.item_count);
                if (itemdata != null) spriteName = string.Format("ranking_character{0}", (itemdata.id % 4) + 1);
                spriteName = "ranking_character3";
            break;

            case PuzzleCommon.eEventType.eEventType_KoreaStageAllClear:
				labelTitle.text = Localization.Localize("Popup_Msgbox_KoreaComplete_Title");
				labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
				labelData.text = string.Format(Localization.Localize("Popup_Msgbox_KoreaComplete"), Localization.Localize("Cash_Name"), data.item_count);
				spriteName = "ranking_character1";
            break;

			case PuzzleCommon.eEventType.eEventType_RewarStaminaFreePass:
				labelTitle.text = Localization.Localize("Popup_Msgbox_FreePass_Title");
				labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
				StringBuilder strFreePassbuilder = new StringBuilder();
                
                // Retries the photo lookup for senders who are not friends. This can show a photo
                // even when sender_player is null.
                CheckPlayerOrNPCPortrait(sender_player, data.uid);
                
                if (sender_player != null)
                {
                    strFreePassbuilder.AppendFormat(Localization.Localize("Popup_Msgbox_User"), sender_player.name);
                    strFreePassbuilder.AppendFormat(Localization.Localize("Popup_Msgbox_FreePass"), InfoManager.Instance.GetConfigStringValue("FREEPASS_ITEM_NAME"));
				}
				else
				{
					// Without a known sender, the title is replaced and the body uses the admin
					// text with no format arguments.
					labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_Check");
					strFreePassbuilder.AppendFormat(Localization.Localize("Popup_Msgbox_FreePassAdmin_Data"));
				}

				labelData.text = strFreePassbuilder.ToString();
			break;

            case PuzzleCommon.eEventType.eEventType_RequestHelpStoryModeStage:
				labelTitle.text = Localization.Localize("Helpplay_Mail_Sender_Title");
				labelBtn.text = Localization.Localize("Helpplay_Play");
				// Turns the stage id in item_id into the stage number shown to the player, which
				// fills the Helpplay_Mail_Stage format.
				int visibleIndex = InfoManager.Instance.GetStageVisibleIndex(data.item_id);
				StringBuilder strHelpplaybuilder = new StringBuilder();
				if(sender_player != null) strHelpplaybuilder.AppendFormat(Localization.Localize("Helpplay_Mail_Sender"), sender_player.name);
				strHelpplaybuilder.Append(" ");
				strHelpplaybuilder.AppendFormat(Localization.Localize("Helpplay_Mail_Stage"), visibleIndex);
				strHelpplaybuilder.Append(Localization.Localize("Helpplay_Mail_Content1"));
				labelData.text = strHelpplaybuilder.ToString();
            break;

            case PuzzleCommon.eEventType.eEventType_ResponseHelpStoryModeStage:
				labelBtn.text = Localization.Localize("OK_Key");
				int Helpervisible = InfoManager.Instance.GetStageVisibleIndex(data.item_id);
	            // The title itself is formatted with the visible stage number.
	            labelTitle.text = Localization.instance.Get("Helpplay_Mail_Helper_Title", Helpervisible);
				StringBuilder strHelperFriendbuilder = new StringBuilder();
				if(sender_player != null)
				{
					strHelperFriendbuilder.AppendFormat(Localization.Localize("Helpplay_Mail_Helper"), sender_player.name);
					strHelperFriendbuilder.Append(" ");
					strHelperFriendbuilder.Append(Localization.Localize("Helpplay_Mail_Content2"));
				}
				// The body stays empty when the helper is not a known player.
				labelData.text = strHelperFriendbuilder.ToString();
            break;
            
            // 보상 4가지 표시
            case PuzzleCommon.eEventType.eEventType_WriteReview:
            case PuzzleCommon.eEventType.eEventType_RewardPushEvent:
            case PuzzleCommon.eEventType.eEventType_RewardManage:
            case PuzzleCommon.eEventType.eEventType_RewardItemWithComments:
            {
                labelTitle.text = Localization.Localize("Popup_Msgbox_Reward");
                labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                // Fallback name used when the payment type matches none of the cases below.
                string MsgTypeName = Localization.Localize("Popup_Msgbox_Reward_Check");
                switch( data.payment_type)
                {
                case PuzzleCommon.ePaymentType.ePaymentType_Stamina:
                    MsgTypeName = Localization.Localize("Stamina_Name");
                    break;
                case PuzzleCommon.ePaymentType.ePaymentType_CashMoney:
                    MsgTypeName = Localization.Localize("Cash_Name");
                    break;
                case PuzzleCommon.ePaymentType.ePaymentType_SocialPoint:
                    MsgTypeName = Localization.Localize("SocialPoint_Name");
                    break;
                case PuzzleCommon.ePaymentType.ePaymentType_ExpendItem:
                    MsgTypeName = itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???";
                    break;
                }
                labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Check_Data"), MsgTypeName, data.item_count );
            }
                break;
                
			default:
                // Texts here depend only on payment type. For a payment type not listed, this
                // switch sets no label.
                switch (data.payment_type)
                {
                    case PuzzleCommon.ePaymentType.ePaymentType_Stamina:
                        labelTitle.text = Localization.Localize("Popup_Msgbox_Get_Heart");
                        StringBuilder strHeartbuilder = new StringBuilder();
                        // For unknown senders, the name comes from the localization key
                        // "NPC_CodeName_" plus the uid.
                        if( sender_player != null )
                            strHeartbuilder.AppendFormat(Localization.Localize("Popup_Msgbox_User"), sender_player.name );
                        else
                            strHeartbuilder.AppendFormat(Localization.Localize("Popup_Msgbox_User"), Localization.instance.Get("NPC_CodeName_" + data.uid ));
						strHeartbuilder.Append( Localization.Localize("Popup_Msgbox_Get_Heart_Data") );
						labelData.text = strHeartbuilder.ToString();
                        labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                        spriteName = "ranking_character1";
                        
                        // A sender that has a uid but is not a known player tries a bundled
                        // portrait at Resources/Portrait/<uid>. If it loads, it replaces the
                        // placeholder, and otherwise the placeholder stays.
                        if( string.IsNullOrEmpty(data.uid) == false && sender_player == null  )
                        {
                            string portraitPath = "Portrait/"+(data.uid);
                            Texture2D tt = Resources.Load(portraitPath) as Texture2D;
                            if( tt != null )
                            {
                                texPhoto.mainTexture = tt;
                                texPhoto.gameObject.SetActive( texPhoto.mainTexture != null );
                                sprDefault.gameObject.SetActive( false );
                            }
                        }
                    break;
                    
                    case PuzzleCommon.ePaymentType.ePaymentType_CashMoney:
                        labelTitle.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Cash"), Localization.Localize("Cash_Name"));
                        labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                        labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Cash_Data"), data.item_count);
                        spriteName = "ranking_character2";
                    break;
                    
                    case PuzzleCommon.ePaymentType.ePaymentType_SocialPoint:
                        labelTitle.text = Localization.Localize("Popup_Msgbox_Reward_SocialPoint");
                        labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                        labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_SocialPoint_Data"), data.item_count);
                        spriteName = "ranking_character3";
                    break;
                    
                    case PuzzleCommon.ePaymentType.ePaymentType_ExpendItem: 
                        labelTitle.text = Localization.Localize("Popup_Msgbox_Reward");
                        labelData.text = string.Format(Localization.Localize("Popup_Msgbox_Reward_Data"), itemdata != null ? (itemdata.name.Contains("Code") ? Localization.Localize(itemdata.name) : itemdata.name) : "???", data.item_count);
                        labelBtn.text = Localization.Localize("Popup_Msgbox_Btn_Get");
                        // Spreads items over the four character sprites by id. For example, id 6
                        // gives 6 % 4 + 1 = 3, so "ranking_character3".
                        if( itemdata != null ) spriteName = string.Format("ranking_character{0}", (itemdata.id % 4) + 1);
                    break;
                }
            break;
        }

        // Only system senders get the chosen sprite. MakePixelPerfect resizes the widget to the
        // new sprite's native size.
        if (isDefault)
        {
            sprDefault.spriteName = spriteName;
            sprDefault.MakePixelPerfect();
        }
        
        if( data.expiration_type == PuzzleCommon.eItemExpirationType.eItemExpirationType_Limited )
        {
            labelTime.gameObject.SetActive(true);
            // Fills labelTime at once and then every 30 seconds. IvkUpdateTime cancels itself once
            // the time has run out.
            InvokeRepeating("IvkUpdateTime", 0.0f, 30.0f);
        }
        else
        {
            labelTime.gameObject.SetActive(false);
        }
    }

	#region [private function]
	/// <summary>
	/// Looks up a sender who is not a friend through GetPlayerInfoInvate and shows that player's
	/// photo if found, and otherwise hides texPhoto. Unlike SetData, it calls setPhoto even when
	/// the photo URL is empty.
	/// </summary>
	private void CheckPlayerOrNPCPortrait(Defines.PlayerInfo _target_player, string uid)
	{
		// 친구가 아닌 사람일경우 베스트플레이어 리스트를 뒤져서 같은 아이디가 있는경우 그 사람의 프로필 사진을 표시하도록한다.
		if(_target_player == null)
		{
			_target_player = AccountManager.Instance.GetPlayerInfoInvate(uid);
			if( _target_player != null )
			{
				setPhoto(_target_player.photoURL);
				texPhoto.gameObject.SetActive(true);
				sprDefault.gameObject.SetActive(false);
			}
			else
				SetPhoto(null);
		}
		// 친구일 경우에는 캐릭터 정보를 갖고 있기 때문에 그대로 사용
		else
		{
			if( _target_player != null )
				setPhoto(_target_player.photoURL);
            else
                SetPhoto(null);
		}
	}
	#endregion

    private void setPhoto(string strProfileURL)
    {
        m_ProfileURL = strProfileURL;
        if (strProfileURL != null && (strProfileURL.Contains("http://") || strProfileURL.Contains("https://")))
        {
            var file_name = Path.GetFileName(strProfileURL);
            string local_path = Application.persistentDataPath;
            string profile_save_path = local_path + "/profile/" + file_name;
            if (File.Exists(profile_save_path))
            {
                var bytes = File.ReadAllBytes(profile_save_path);
                if (bytes != null)
                {
                    // A 1x1 texture. LoadImage resizes it to the decoded image.
                    var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    texture.LoadImage(bytes);
                    texture.Apply();
                    texPhoto.mainTexture = texture;
                }
            }
            else
            {
                // The lambda captures the requested URL. If a later setPhoto or Clear has changed
                // m_ProfileURL by the time the download finishes, the result is dropped.
                WWWManager.Instance.LoadWWWAsync(strProfileURL, wwwObj => { if (m_ProfileURL == strProfileURL) OnProfileLoadComplete(wwwObj); });
            }
        }
    }

    /// <summary>
    /// Reached only through the URL-checked lambda in setPhoto.
    /// </summary>
    private void OnProfileLoadComplete(WWWManager.WWWObject wwwObject)
    {
        // A failed download leaves texPhoto unchanged and writes nothing to the cache.
        if (WWWManager.IsSuccessWWWObject(wwwObject) == false)
            return;


        texPhoto.mainTexture = wwwObject.Texture;

        // Only called while m_ProfileURL still matches the URL the download was started for.
        saveProfileImageToLocal(m_ProfileURL, wwwObject.Texture);
    }

    /// <summary>
    /// Encodes the texture as PNG and writes it to persistentDataPath/profile/ under the URL's file
    /// name, creating the folder if needed and overwriting any existing file. A null URL or one
    /// shorter than 4 characters is skipped. The file keeps the URL's name even though its bytes
    /// are PNG; setPhoto reads it back with LoadImage.
    /// </summary>
    public void saveProfileImageToLocal(string profileURL, Texture2D tex)
    {
        if (profileURL == null || profileURL.Length < 4) return;
        
        var file_name = Path.GetFileName(profileURL);
        string local_path = Application.persistentDataPath;
        string profile_save_path = local_path + "/profile/";
        string file_path = profile_save_path + file_name;
        DirectoryInfo dir = new DirectoryInfo(profile_save_path);
        if (dir.Exists == false)
            dir.Create();
        var bytes = tex.EncodeToPNG();
        File.WriteAllBytes(file_path, bytes);
        bytes = null;
    }
    
    /// <summary>
    /// Not the same as setPhoto: it takes a texture rather than a URL. Null hides texPhoto but
    /// leaves its mainTexture in place.
    /// </summary>
    private void SetPhoto(Texture2D photo)
    {
        if( photo != null )
        {
            texPhoto.gameObject.SetActive(true);
            texPhoto.mainTexture = photo;
        }
        else
        {
            texPhoto.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Runs only while a limited message is bound, because Clear cancels it before mMsgData becomes
    /// null.
    /// </summary>
    private void IvkUpdateTime()
    {
        TimeSpan remainTime = mMsgData.expiration_time.Subtract(DateTime.Now);
        // With under a minute left the format is plain "{0}", and otherwise the localized time
        // format is used. A negative remaining time also takes the "{0}" branch.
        string format = (remainTime.TotalMinutes < 1) ? "{0}" : Localization.Localize("Popup_Msgbox_Time");
        labelTime.text = GlobalData.GetLeftTime(format, remainTime, false, true);
        // Once the remaining time reaches zero the repeat stops, and the last text stays on the
        // label.
        if( remainTime.TotalSeconds <= 0.0 )
            CancelInvoke("IvkUpdateTime");
    }
    
    private void OnBtnClicked(GameObject clicked)
    {
        if( mCallback != null ) mCallback(mMsgData);
    }
}
