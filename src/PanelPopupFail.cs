/*
 * Shows the stage-failed popup with the stage number, a free-pass or heart message and the money
 * gained, and sends the retry or exit choice to the result process, showing the rating popup first
 * when it can be shown.
 */
using UnityEngine;

public class PanelPopupFail : UIPopupDropAniPanel
{
    /// <summary>
    /// 다시 하기 버튼.
    /// Retry.
    /// </summary>
    [SerializeField]
    private GameObject btnRetry;

    /// <summary>
    /// 나가기 버튼.
    /// Exit button.
    /// </summary>
    [SerializeField]
    private GameObject btnExit;

    /// <summary>
    /// 스테이지 표시.
    /// Stage display.
    /// </summary>
    [SerializeField]
    private UILabel labelStage;

    /// <summary>
    /// 실패 텍스트.
    /// Failure text.
    /// </summary>
    [SerializeField]
    private UILabel labelText;

    [SerializeField]
    private Animation aniObj = null;
    [SerializeField]
    private GameScore gameScore;

    private void Awake()
    {
        mLayerValue = 4;

        UIEventListener.Get(btnRetry).onClick = OnClick;
        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        // The fail animation is delayed by the in-animation's length so it starts after the popup
        // finishes entering; it is scheduled only when both animations are assigned.
        if (aniObj != null && inAnimation != null)
        {
            Invoke("IvkFailAni", inAnimation.length);
		}
	}

	protected override void OnOut()
	{
        // Cancels a pending fail animation so it cannot start after the popup has gone out.
        CancelInvoke("IvkFailAni");
		base.OnOut();
	}
	
	public void Show( int stage_num, int gained_money )
	{ 
		labelStage.text = string.Format( Localization.Localize("Stage_Number"), stage_num );

		if( AccountManager.Instance.MainPlayer.freePassToken > 0 )
			labelText.text = Localization.Localize("Popup_Fail_In_FreePass");
		else
			labelText.text = Localization.Localize("Popup_Fail_Heart_Comsumed");

        gameScore.UpdateScore(0, gained_money);
		UIPopupPanelManager.PlayPopup(this);

        // Retry is hidden after a proxy play, and the flag is cleared right after so it applies
        // only to this result.
        btnRetry.SetActive(AreaManager.Instance.IsProxyPlay == false);

        AreaManager.Instance.IsProxyPlay = false;
    }

    private void IvkFailAni()
    {
        ActiveAnimation.Play(aniObj, string.Empty, AnimationOrTween.Direction.Forward);
    }

	void OnClick( GameObject clicked )
	{
		// Both buttons close the popup and pass mLayerValue with 0 for retry or 1 for exit, to the
		// rating popup when IsShowable is true and otherwise straight to ExeResultProcess; exit
		// also slides the UI to ReadyEnd first.
		PanelPopupRate popupRate = OutGameUI.Instance.GetPopupPanel( OutGameUI.PopupType.Rate ) as PanelPopupRate;
		
		if( clicked == btnRetry )
		{
			Out();
			
			if( popupRate.IsShowable() )
				popupRate.Show( mLayerValue, 0 );
			else
				AreaManager.Instance.ExeResultProcess( mLayerValue, 0 );
		}
		
		else if( clicked == btnExit )
		{
			Out();
			OutGameUI.Instance.Slide( OutGameUI.SlideType.ReadyEnd );
			
			if( popupRate.IsShowable() )
				popupRate.Show( mLayerValue, 1 );
			else
				AreaManager.Instance.ExeResultProcess( mLayerValue, 1 );
		}
	}

	void FixedUpdate()
	{
        // The escape key acts as the exit button.
        if(isKeydownEscape())
        {
            OnClick(btnExit);
        }
    }
}
