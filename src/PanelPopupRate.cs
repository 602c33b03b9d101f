/*
 * Shows a rate-the-game popup. IsShowable decides whether it may appear, using the review-reward
 * flag, stage progress, a date stored in PlayerPrefs and a stored play counter. Show stores the
 * caller's layer value and argument, and the exit button hands them to
 * AreaManager.ExeResultProcess. Either button resets the counter and stores today's date.
 */
using System;
using UnityEngine;

public class PanelPopupRate : UIPopupDropAniPanel
{
	[SerializeField]
	private GameObject btnReview;

	[SerializeField]
	private GameObject btnExit;

	[SerializeField]
	private UILabel labeText;

	[SerializeField]
	private UILabel labeTitle;

	/// <summary>
	/// Caller context set by Show and reset to 0 in OnOut.
	/// </summary>
	private int mFromLayerValue;
	private int mDlgArg;
	public int FromLayerValue { get { return mFromLayerValue; } }
	public int DlgArgument { get { return mDlgArg; } }
	private const string REVIEW_TEXT = "Popup_Rate";
	private const string RATE_KEY = "RateData";
	private const string RATE_PLAY = "RatePlay";

	#region 일반 메서드

	private void Awake()
	{
		mLayerValue = 1 << 23;
		UIEventListener.Get(btnReview).onClick = OnClick;
		UIEventListener.Get(btnExit).onClick = OnClick;
	}

	private void Start()
	{
		labeTitle.text = Localization.Localize("Popup_Rate_Title");
	}

	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);
		labeText.text = Localization.Localize(REVIEW_TEXT);
	}

	protected override void OnOut()
	{
		mFromLayerValue = 0;
		mDlgArg = 0;
		base.OnOut();
	}

	public void Show(int from_layer_value, int arg)
	{
		mFromLayerValue = from_layer_value;
		mDlgArg = arg;

		UIPopupPanelManager.Play(this);
	}

	public void Close()
	{
		Out();
	}

	/// <summary>
	/// Each call that fails the play-count check writes the incremented counter back, so call it
	/// once per opportunity. With REVIEW_SHOW_COUNT 3 and 1 stored, it stores 2 and returns false;
	/// the next call reaches 3 and returns true without storing.
	/// </summary>
	public bool IsShowable()
	{
		int stage = CommonDefine.ExternValue.GetInt32("ReviewPopupStage");

		// 리뷰를 이미 보상 받았는지?
		if (AccountManager.Instance.MainPlayer.isGetReviewReward)
		{
			return false; // 더이상 띄우지 마라~
		}

		// 스테이지를 끝까지 했는지 체크
		if (!AccountManager.Instance.SelectedStage.is_complete_play)
		{
			return false; // 스테이지 UI 화면에서 실행
		}

		// 클리어 했던 스테이지가 기준 스테이지에 도달했는지?
		if (AccountManager.Instance.MainPlayer.prevStageNum.Value < stage - 1)
		{
			return false; // 아직 조건 충족 못함
		}

		
		// The first time the player is at exactly stage − 1 with no stored date, both the date
		// check and the count check are skipped.
		if (AccountManager.Instance.MainPlayer.prevStageNum.Value == stage - 1
			&& !PlayerPrefs.HasKey(RATE_KEY))
		{
			// 통과 : 첫 번째 실행
			// 통과 : 처음에는 패스
		}
		else
		{
			// 마지막 게임시간 기록이 지났는지?
			if (PlayerPrefs.HasKey(RATE_KEY))
			{
				string key = PlayerPrefs.GetString(RATE_KEY);
				DateTime historyTime = DateTime.MinValue;
				if (DateTime.TryParse(key, out historyTime))
				{
					// The stored date is a short date string, so the popup waits until one day
					// after that date.
					historyTime = historyTime.AddDays(1);
					TimeSpan timeSpan = DateTime.Now - historyTime;
					if (timeSpan.TotalSeconds < 0)
					{
						return false; // 지난 게임 시간이랑 하루 차이가 안남
					}
				}
				else
				{
					// A stored date that cannot be parsed is deleted, and the count check still
					// runs.
					PlayerPrefs.DeleteKey(RATE_KEY);
				}
			}

			int iPlayedCount = 0;
			if (PlayerPrefs.HasKey(RATE_PLAY))
			{
				iPlayedCount = PlayerPrefs.GetInt(RATE_PLAY);
			}

			iPlayedCount++;
			int iShowNeedPlayCount = InfoManager.Instance.GetConfigIntValue("REVIEW_SHOW_COUNT");
			if (iPlayedCount < iShowNeedPlayCount)
			{
				PlayerPrefs.SetInt(RATE_PLAY, iPlayedCount);
				return false;
			}
		}

		return true;
	}

	#endregion 일반 메서드

	#region 이벤트 메서드

	private void OnClick(GameObject clicked)
	{
		if (clicked == btnReview)
		{
			string reviewUrl = InfoManager.Instance.GetConfigStringValue("REVIEW_URL");
			Application.OpenURL(reviewUrl);
			AreaManager.Instance.ProcessReview();
		}
		else if (clicked == btnExit)
		{
			Close();
			AreaManager.Instance.ExeResultProcess(mFromLayerValue, mDlgArg);
		}

		// Both buttons restart the counter and store today's date.
		PlayerPrefs.SetInt(RATE_PLAY, 0);
		PlayerPrefs.SetString(RATE_KEY, System.DateTime.Now.ToShortDateString());
	}

	#endregion 이벤트 메서드

	/// <summary>
	/// Pressing Escape acts like the exit button.
	/// </summary>
	private void FixedUpdate()
	{
		if (isKeydownEscape())
		{
			OnClick(btnExit);
		}
	}
}
