/*
 * Shows a stage's goals before play. SetData turns level data into up to four goal rows and
 * records how many it filled. Show waits for the given delay before opening the popup. The opening
 * animation is then chosen by that row count, and closing clears the rows and any pending open.
 */
using UnityEngine;

public class PanelPopupStageGoal : UIPopupCallbackPanel
{
////////////////////////////////////////////////

////////////////////////////////////////////////
	
	private const string ICON_STEP = "clearTarget_icon1";
	private const string ICON_MONEY = "clearTarget_icon2";
    private const string ICON_BLUE_MASS = "clearTarget_icon3";
	public const string ICON_CUSTOM = "clearTarget_icon4";
	
	[SerializeField] private GoalItem[] goalItems;
	
	[SerializeField] private Animation aniItems;
	
	private int mActivatedCount = 0;

////////////////////////////////////////////////
	
	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);
		AudioResources.Instance.Play(Defines.SEType.DropPopup_Show);
	}

	protected override void OnOut()
	{
		base.OnOut();
		ClearValues();
	}

	protected override void OnOutStart()
	{
		base.OnOutStart();
		AudioResources.Instance.Play(Defines.SEType.DropPopup_Hide);
	}

	/// <summary>
	/// Rows are filled in order and the counter stops at the last filled one. Turn or time always
	/// comes first and the money target second. The blue-mass row is added when any rollData entry
	/// is non-zero, and the custom row when codData has entries, so between two and four rows are
	/// active.
	/// </summary>
	public void SetData(LevelJsonData field_data, bool is_turn_type)
	{
		int cnt = 0;
		
		if (is_turn_type)
		{
			goalItems[cnt++].Activate(ICON_STEP, string.Format(Localization.Localize("Goal_Text_Turn"), field_data.turnNum));
		}
		else
		{
			goalItems[cnt++].Activate(ICON_STEP, string.Format(Localization.Localize("Goal_Text_Time"), field_data.totalSecond));
		}
		
		string goalScore = GlobalData.GetMoneyString(field_data.targetScore);

		goalItems[cnt++].Activate(ICON_MONEY, string.Format(Localization.Localize("Goal_Text_Money"), goalScore));

        bool isMass = false;
        for (int i = 0, size = field_data.rollData.Length; i < size; ++i)
        {
            if (field_data.rollData[i] != 0)
            {
                isMass = true;
                break;
            }
        }

		int stageIndex = InfoManager.Instance.GetStageVisibleIndex(AccountManager.Instance.SelectedStage.stage_id);
		if (isMass)
		{
			goalItems[cnt++].Activate(ICON_BLUE_MASS, Localization.Localize("Goal_Text_Mass"));
		}

		if (field_data.codData != null && field_data.codData.Length > 0)
		{
			goalItems[cnt++].Activate(ICON_CUSTOM, Localization.Localize("Goal_Text_Custom"));
		}
		
		mActivatedCount = cnt;
	}

	public void Show(float delay, VoidDelegate callback)
	{
		SetCallback(callback);
		// Opening is delayed through Invoke; ClearValues cancels it, so a popup that closes before
		// the delay ends does not reopen.
		Invoke("ShowSelf", delay);
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Runs the Escape check on every panel update as well as on Unity's own FixedUpdate calls.
		FixedUpdate();
	}

	void FixedUpdate()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
        {
            Out();
        }
	}
	
	void ShowSelf()
	{
		UIPopupPanelManager.PlayPopup(this);
		
		if (aniItems != null)
		{
			// Two is the lowest animation variant; three rows play "PopupStageGoal_Back3", and two
			// rows play "PopupStageGoal_Back2".
			string ani_name = string.Format("PopupStageGoal_Back{0}", Mathf.Max(2, mActivatedCount));
            
			aniItems.Stop();
            aniItems.Play(ani_name);
		}
	}
	
	private void ClearValues()
	{
		int i = 0;
		int cnt = goalItems.Length;
		for ( ; i < cnt; ++i)
			goalItems[i].Clear();

		CancelInvoke("ShowSelf");
		
		mActivatedCount = 0;
	}
	
	private void OnClick()
	{
		Out();
	}

}
