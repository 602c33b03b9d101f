/*
 * Plain data holders for the player, NPCs, stage results, items, rankings and gift messages. Most
 * counters and currencies live in XORValue fields created with XORValue.Encrypt(). There are two
 * reset paths. Init calls Init on the XORValue fields, while Clear writes zeros, defaults and
 * flags back through Value. MainPlayerInfo and SelectedStageRecordData extend their base versions,
 * and each override calls the base version first.
 */
using UnityEngine;
using System;
using PuzzleCommon;

namespace Defines
{
	public struct ObjectInfo
	{
		public ColorType type;
		public Direction upgrade_dir;

		/// <summary>
		/// ColorType.None and Direction.MAX are the values this struct resets to. Being a struct,
		/// it is copied on assignment, so Clear on a copy leaves the original unchanged.
		/// </summary>
		public void Clear()
		{
			type = ColorType.None;
			upgrade_dir = Direction.MAX;
		}
	}

	public class PlayerInfo
	{
		public string UID;
		public string hashedUID;
		public string name;
		public string photoURL;

		public int GMTTime;
		public bool IsCouponView;
		
		/// <summary>
		/// This is the only XORValue in the base class, and the base Init prepares it.
		/// </summary>
		public XORValue prevStageNum = XORValue.Encrypt();
		
        public bool staminaOnOff;
        public bool IsNPC = false;

		// 가입 여부
		public bool isRegistered;

		// 대상 지역
		public int targetAreaID;

		// 타이머용
		public System.DateTime endTimeSendStamina;
		public System.DateTime endTimeAskStamina;
		public System.DateTime endTimeReqUnlockKey;
		public System.DateTime endTimeInvitingDelay;	// 초대하기에 한해 주기를 가짐.
		public System.DateTime endTimeBoast;

        public int RemainUnlockSec;
        public System.DateTime RemainUnlockSecStartup;

        /// <summary>
        /// Virtual so that subclasses can add Init calls for their own XORValue fields after the
        /// base one.
        /// </summary>
        public virtual void Init()
		{
			prevStageNum.Init();
		}
    }

    public class TreasureChestInfo
    {
        public bool isCurrentTreasureStageChest = false;

        //스크래치 이벤트 
        public int event_ScrachState = 0;
        public int event_ScrachStage = 0;
        public int event_ScrachPaymentType = 0;
        public int event_ScrachRewardItemID = 0;
        public int event_ScrachRewardCount = 0;
        public DateTime event_ScrachOverTime;
    }

	/// <summary>
	/// An NPC carries every player field plus an index; IsNPC itself is not set here.
	/// </summary>
	public class NPCInfo : PlayerInfo
	{
		public int index;
	}
	
	public class MainPlayerInfo : PlayerInfo
	{
        // 기부금 친구 초대 토큰
		public int token;
		
		/// <summary>
		/// These currency and stamina values are read and written through Value, as Clear does
		/// below.
		/// </summary>
		public XORValue stamina				= XORValue.Encrypt();	// 현재 스태미나
		public XORValue max_stamina			= XORValue.Encrypt();	// 최대 보유 가능 스태미나
		public XORValue money				= XORValue.Encrypt();
		public XORValue cash				= XORValue.Encrypt();
		public XORValue social_point		= XORValue.Encrypt();
		public int UserPID;
		public XORValue total_gained_star = XORValue.Encrypt();	//현재 가지고 있는 별

		public System.DateTime endTimeRefreshStamina;       //스테미나 회복시간
		public XORValue free_pass_remain_time = XORValue.Encrypt();	// 무제한 스테미나 잔여 시간
		public float play_time;				// 게임 실행시간
		public float lapTime;               //랩타임 현재 플레이중인 스태이지
        public XORValue iAdvertisingUnlockCnt = XORValue.Encrypt();	//유료광고스킵Cnt
        public XORValue iAdvertisingStaminaCnt = XORValue.Encrypt();//유료광고스테미나 Cnt
        public XORValue iAdvertisingGamePlayCnt = XORValue.Encrypt();//유료광고 플레이 Cnt
        public int today_invite_count;		// 오늘 초대한 친구 수
        public int total_invite_count;		// 지금까지 초대한 누적횟수
		
		public bool isNeedUpdateWeeklyRanking;
		public bool isHaveMessage;
		public bool isPlayedBillion;
        public bool isGetReviewReward;
        public bool isGetFacebookLike;
		public bool isAllStageCleared;

        // 스크래치 이벤트 
        public byte event_ScrachState = 0;
        public byte event_ScrachPaymentType = 0;
        public int event_ScrachStage = 0;
        public int event_ScrachRewardItemID = 0;
        public int event_ScrachRewardCount = 0;

        public int today_LottoState;
		public int today_paymentType;
        public int today_LottoItem;

		public int freePassRewardCount;
		public int freePassToken = 0;

        //게임로그인시 셋팅되는 필드값 이며 서버 DB에 갱신 되지는 않는 값이다. 
        public int StoredLoginType;

        public bool isShowInvitingReward = false;		// 초대하기 리워드 팝업이 보여지는 상황?

		/// <summary>
		/// Calls the base first, so prevStageNum is prepared along with this class's stamina,
		/// currency, star and free-pass values.
		/// </summary>
		public override void Init()
		{
			base.Init();

			stamina.Init();
			max_stamina.Init();
			money.Init();
			cash.Init();
			social_point.Init();
			total_gained_star.Init();

			free_pass_remain_time.Init();
		}

		/// <summary>
		/// Resets session values to start from an empty player. Fields not written here, such as
		/// name, photoURL, GMTTime and the end-time timers, keep their previous values.
		/// </summary>
		public void Clear()
		{
			UID = null;
			hashedUID = null;

			prevStageNum.Value = 0;
			

			// The unset target area is -1 here, not 0.
			targetAreaID = -1;

			token = 0;

			stamina.Value = 0;
			max_stamina.Value = 0;
			money.Value = 0;
			cash.Value = 0;
			social_point.Value = 0;			

			play_time = 0;
            // Clear turns stamina on, not off.
            staminaOnOff = true;
			lapTime = 0;

			total_gained_star.Value = 0;
			
			
			
			today_invite_count = 0;
			total_invite_count = 0;
			
			isNeedUpdateWeeklyRanking = false;
			isHaveMessage = false;
			
			isPlayedBillion = false;

            isGetReviewReward = false;
            isGetFacebookLike = false;

            event_ScrachStage = 0;
            event_ScrachRewardItemID = 0;
            event_ScrachRewardCount = 0;
            event_ScrachState = 0;
            event_ScrachPaymentType = 0;

			isAllStageCleared = false;
			isShowInvitingReward = false;

			freePassRewardCount = 0;
			free_pass_remain_time.Value = 0;
			freePassToken = 0;
		}

		

		/// <summary>
		/// Turns a countdown in seconds into a local end time: remain_time 300 gives five minutes
		/// after now. Because it uses DateTime.Now, a change to the device clock shifts the result.
		/// </summary>
		public void UpdateRefreshTime(int remain_time)
		{
			endTimeRefreshStamina = System.DateTime.Now.AddSeconds(remain_time);
		}

        /// <summary>
        /// Copies each argument into the field of the same meaning. The state and payment type
        /// arrive as bytes, matching their byte fields.
        /// </summary>
        public void UpdateEventScrach(byte _ScrachState , int ScrachStage, byte _ScrachPaymentType, int _ScrachRewardItemID, int _ScrachRewardCount)
        {
            event_ScrachState = _ScrachState;
            event_ScrachStage = ScrachStage;
            event_ScrachPaymentType = _ScrachPaymentType;
            event_ScrachRewardItemID = _ScrachRewardItemID;
            event_ScrachRewardCount = _ScrachRewardCount;
        }
	}
	
	public class StageRecordData
	{
		public int stage_id;
		public int visible_num;
		public XORValue gained_money = XORValue.Encrypt(); // * G

		public XORValue gained_star = XORValue.Encrypt(); //종료된 스태이지의 획득 한 별의 개수

		/// <summary>
		/// Virtual so that clearing a SelectedStageRecordData through a base reference also resets
		/// its mode and replay fields.
		/// </summary>
		public virtual void Clear()
		{
			stage_id = 0;
			visible_num = 0;
			gained_money.Value = 0;
			gained_star.Value = 0;
		}

		/// <summary>
		/// Init only prepares the two XORValue fields, while Clear also zeroes the plain ints.
		/// </summary>
		public void Init()
		{
			gained_money.Init();
			gained_star.Init();
		}
	}

	public class SelectedStageRecordData : StageRecordData
	{
		public bool is_billion_mode;
		public bool is_extra_mode;
		public float lap_time;              //다시 보기의 스태이지 클리어 시간
        public bool is_complete_play;
        public int mission_id;
        public bool is_first;               //현재 지역에 대한 첫번째 다시 플레이
        public int area_id;                 //현재 시점의 지역_ID 

		/// <summary>
		/// Clears the shared stage fields through the base first, then the replay-specific flags
		/// and ids.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			is_billion_mode = false;
			is_extra_mode = false;
            lap_time = 0;
			is_complete_play = false;
			mission_id = 0;
			is_first = false;
			area_id = 0;
		}
	}

    public class ItemData
    {
        public XORValue item_id = XORValue.Encrypt();
        public XORValue count = XORValue.Encrypt();
       

		/// <summary>
		/// Both the id and the count are XORValues, so both need Init.
		/// </summary>
		public void Init()
		{
			item_id.Init();
			count.Init();
		}
    }

	public class RecordData
	{
		public string uid;
		public XORValue stage_score = XORValue.Encrypt();
		public float lap_time;

		/// <summary>
		/// Only stage_score needs Init; uid and lap_time are plain fields.
		/// </summary>
		public void Init()
		{
			stage_score.Init();			
		}
	}

	/// <summary>
	/// A plain gift record with no reset method, so reusing an instance means writing every field
	/// again.
	/// </summary>
	public class MessageData
	{
		public long gift_id;
		public int item_id;
        public int item_count;
        public string uid;
        public PuzzleCommon.eMessageTabType msg_tab_type;
        public PuzzleCommon.eEventType event_type;
        public PuzzleCommon.eItemExpirationType expiration_type;
        public DateTime expiration_time;
        public PuzzleCommon.ePaymentType payment_type;
        public string comment;
	}
}
