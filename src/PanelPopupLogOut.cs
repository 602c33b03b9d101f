/*
 * Two-button log-out prompt: the log-out button only calls the Facebook logout on FacebookManager,
 * and cancel closes the popup.
 */
using UnityEngine;

public class PanelPopupLogOut: UIPopupPanel
{
	public GameObject BtnLogOut;
	public GameObject BtnCancel;
	
	[SerializeField] private UILabel labelHead;
	[SerializeField] private UILabel labelText;
	

	private void Awake()
	{			
		UIEventListener.Get( BtnLogOut ).onClick += OnBtnClick;		
		UIEventListener.Get( BtnCancel ).onClick += OnBtnClick;
	}
	
	private void OnBtnClick( GameObject clicked )
	{
		if( clicked == BtnLogOut)
		{
			FacebookManager.Instance.CallFBLogout();

		}
		else if( clicked == BtnCancel )
		{
			Out();
		}
	}
}
