/*
 * Enum codes shared by the game's client and server. Several go to the server as plain ints, cast
 * in the Server request methods, so a member's value is part of what is sent: inserting or
 * reordering members that have no explicit value changes the numbers the server receives.
 */
namespace PuzzleCommon
{
	// 0 = cash and 3 = item, as the shop and scratch readers show.
	public enum ePaymentType
	{
		ePaymentType_CashMoney,
		ePaymentType_SocialPoint,
		ePaymentType_Stamina,
		ePaymentType_ExpendItem,
		ePaymentType_ExpendItemAll,
	}

	public enum eEventType
	{
		eEventType_SendStamina,
		eEventType_RequestStaminaChoking,
		eEventType_RequestUnLockStage,
		eEventType_DeliverUnLockKey,
		eEventType_RequestHelpStoryModeStage,
		eEventType_ResponseHelpStoryModeStage,
		eEventType_BoastToFriend,
		eEventType_InviteFriend,
		eEventType_InviteFriend_10,
		eEventType_InviteFriend_20,
		eEventType_InviteFriend_30,
		eEventType_InviteFriend_40,
		eEventType_BillionHighRank_1,
		eEventType_BillionHighRank_2,
		eEventType_BillionHighRank_3,
		eEventType_BillionNpc1OverTake,
		eEventType_BillionNpc2OverTake,
		eEventType_BillionNpc3OverTake,
		eEventType_BillionNpc4OverTake,
		eEventType_KoreaStageAllClear,
		eEventType_FirstPurchaseBonus,
		eEventType_RewardTutorial,
		eEventType_BuyCashItem,
		eEventType_BuyItem,
		eEventType_BuyStamina,
		eEventType_LottoReward,
		eEventType_TimeEvent_Login,
		eEventType_TimeEvent_PlayCount,
		eEventType_StageScratchReward,
		eEventType_ScratchReward,
		eEventType_CrossPromotion,
		eEventType_RewarStaminaFreePass,
		eEventType_WriteReview,
		eEventType_RewardPushEvent,
		eEventType_RewardManage,
		eEventType_RewardItemWithComments,
	}

	public enum eEventType_Add
	{
		eEventType_Add_StaminaRefreshRemainTime,
		CashShopBonus,
		Purchasing,
	}

	// Server error codes; 0 is no error.
	public enum eErrorCode
	{
		eErrorCode_UserCashIsShortage = 1,
		/// <summary>
		/// Numbered 2, one after the explicit 1 above, the same number a ResponseCallback gets as
		/// error_code.
		/// </summary>
		eErrorCode_UserSocialPointIsShortage,
	}

	public enum eScratchType
	{
		/// <summary>
		/// ReqEventScrach sends these as ScratchType, from RewardFirstStage as 0 to LastStage as 3.
		/// </summary>
		eScratchType_RewardFirstStage,
		eScratchType_RewardSecondStage,
		eScratchType_CompleteScratch,
		eScratchType_LastStage,
	}

	public enum eAdvertisingType
	{
		/// <summary>
		/// ReqRewardAdvertising sends this as AdvertisingType, with Unlock as 0.
		/// </summary>
		eAdvertisingType_Unlock,
		eAdvertisingType_Stamina,
		eAdvertisingType_GamePlay,
	}

	// The popup shop table's popup_type codes.
	public enum ePopupType
	{
		/// <summary>
		/// ReqBuyItemFromPopup sends these numbers as PopupType.
		/// </summary>
		ePopupType_BuyMaxStaminaAddition = 1,
		ePopupType_BuyStamina = 2,
	}

	public enum ePlayType
	{
		/// <summary>
		/// ReqUseItem sends this as PlayType: Normal is 0 and Billion is 1.
		/// </summary>
		ePlayType_Normal,
		ePlayType_Billion,
	}

	public enum eMessageTabType
	{
		eMessageTabType_Gift,
		eMessageTabType_Message,
	}

	public enum eItemExpirationType
	{
		eItemExpirationType_Limited,
	}
}
