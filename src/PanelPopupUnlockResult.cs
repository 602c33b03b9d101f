/*
 * Shows the stage-unlock result popup and, on each show, adds a point to at most one of three
 * unlock achievements: the first one not yet complete, in the order 2, 5, 10. The Next button or
 * the escape key closes the popup and tells AreaManager that the unlock steps are cleared.
 */
using UnityEngine;

public class PanelPopupUnlockResult : UIPopupDropAniPanel
{
	[SerializeField]
	private GameObject btnNext;

	private void Awake()
	{
		// Layer value with only bit 4 set (16).
		mLayerValue = 1<<4;
		UIEventListener.Get(btnNext).onClick = OnClick;
	}

	public void Show(bool show_upper_layer){
        // Only the first incomplete achievement in the chain gets a point per show; once all three
        // are complete, none is sent.
        if (!(CommonDefine.isAchievementComplete(Defines.AchieveType.OpenLockStage_2)))
        {
            CommonDefine.SendAchievementPoint(Defines.AchieveType.OpenLockStage_2, 1);
        }
        else if (!(CommonDefine.isAchievementComplete(Defines.AchieveType.OpenLockStage_5)))
        {
            CommonDefine.SendAchievementPoint(Defines.AchieveType.OpenLockStage_5, 1);
        }
        else if (!(CommonDefine.isAchievementComplete(Defines.AchieveType.OpenLockStage_10)))
        {
            CommonDefine.SendAchievementPoint(Defines.AchieveType.OpenLockStage_10, 1);
        }

		if( show_upper_layer )
			UIPopupPanelManager.PlayPopup(this);
        else
			UIPopupPanelManager.Play(this);
	}

	private void OnClick(GameObject clicked)
	{
        Out();
        AreaManager.Instance.IsLoadingReadyPanel = false;
        AreaManager.Instance.SetClearUnlockSteps();
    }

    private void FixedUpdate()
    {
        if (isKeydownEscape())
        {
            OnClick(btnNext);
        }
    }
}
