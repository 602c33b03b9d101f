/*
 * Shared message popup that queues requests, each one a snapshot of the title, text, layout type
 * and pending callback with its data. Callers first call Clear or a SetCallback overload, then
 * Show or ShowOnTop. Show copies the staged callback fields into a PopupData, enqueues it and
 * plays the panel, and OnIn dequeues one request and lays out its buttons through ApplyData. The
 * OK-style buttons go to OnClick, which runs one callback of the active request with its stored
 * data. Cancel, exit and Escape go to OnClickExit and the one-shot cancel callback, and OnOut
 * wipes the staged callbacks and labels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelPopupMsg : UIPopupDropAniPanel
{
	/// <summary>
	/// Chooses which buttons ApplyData shows; any value without its own case there, including
	/// OneButton, shows only the centre OK and hides the exit button.
	/// </summary>
	public enum PopupMsgType
	{
		OneButton = 0,
		OneButtonExit,
		TwoButton,
		TowButtonSwitch,
		OneButtonWithExit,
	}
	
	[SerializeField] private UILabel	label;
	[SerializeField] private UILabel	labelTitle;
	[SerializeField] private GameObject btnExit;
	[SerializeField] private GameObject btnCancel;
	[SerializeField] private GameObject btnOk;
	[SerializeField] private GameObject btnCenterOk;
	[SerializeField] private GameObject btnSwitCancel;
	[SerializeField] private GameObject btnSwitchOk;
	[SerializeField] private UILabel	labelCenterOk;
	
	/// <summary>
	/// Staging fields filled by SetCallback; each Show or ShowOnTop copies them into the new
	/// request, so later changes don't alter a request that is already queued.
	/// </summary>
	private Defines.VoidBoolDelegate	mBoolCallback;
	private Defines.VoidArg2Delegate	mIntCallback;
	private Defines.VoidDelegate		mBaseCallback;
	private Defines.VoidStringDelegate	mStringCallback;
	private Defines.VoidSArgString2Delegate mIntStringCallback;
	private Defines.VoidoObjectDelegate mDefineStringCallback;
	private Defines.VoidArgDelegate		mArgCallback;
	private System.Object				mData1;
	private System.Object				mData2;

	/// <summary>
	/// Kept outside PopupData, so it applies to whichever request is on screen; OnClick drops it,
	/// and OnClickExit runs it once and then drops it.
	/// </summary>
	private Defines.VoidDelegate		mCancelCallback;

	private PopupData					mActivatedData;
	/// <summary>
	/// Requests waiting for OnIn, which takes one from the front on each entry.
	/// </summary>
	private Queue<PopupData>			queueReserved = new Queue<PopupData>();
	
	
	private void Awake()
	{
		UIEventListener.Get( btnCancel ).onClick = OnClickExit;
		UIEventListener.Get( btnOk ).onClick = OnClick;
		UIEventListener.Get( btnCenterOk ).onClick = OnClick;
		UIEventListener.Get( btnSwitchOk ).onClick = OnClick;
		UIEventListener.Get( btnSwitCancel ).onClick = OnClickExit;
	}

	private void OnEnable()
	{
		// Input is re-activated half a second after the panel is enabled.
		Invoke ( "SetDisableLoading" ,0.5f);
	}

	private void SetDisableLoading()
	{
		if( InputManager.Instance != null )
			InputManager.Instance.Activate( true );
	}

	protected override void OnIn ( bool isFirstCall )
	{
		base.OnIn( isFirstCall );
		
		PopupData data = queueReserved.Dequeue();
		if ( data != null )
		{
			ApplyData ( data );
		}
	}
	
	private void ApplyData ( PopupData data )
	{
		switch ( data.type )
		{
		case PopupMsgType.TwoButton:
			// The exit button's handler is rebound for each type that shows that button.
			UIEventListener.Get( btnExit ).onClick = OnClickExit;
			btnCenterOk.SetActive ( false );
			btnOk.SetActive ( true );
			btnCancel.SetActive ( true );
			
			btnSwitCancel.SetActive ( false );
			btnSwitchOk.SetActive ( false );

			btnExit.SetActive(true);

			break;
		case PopupMsgType.TowButtonSwitch :
			UIEventListener.Get( btnExit ).onClick = OnClickExit;
			btnCenterOk.SetActive ( false );

			btnSwitCancel.SetActive ( true );
			btnSwitchOk.SetActive ( true );

			btnOk.SetActive ( false );
			btnCancel.SetActive ( false );

			btnExit.SetActive(true);
			break;
		case PopupMsgType.OneButtonWithExit :
			UIEventListener.Get( btnExit ).onClick = OnClickExit;
			btnCenterOk.SetActive ( true );

			btnOk.SetActive ( false );
			btnCancel.SetActive ( false );

			btnSwitCancel.SetActive ( false );
			btnSwitchOk.SetActive ( false );

			btnExit.SetActive(true);
			break;
		case PopupMsgType.OneButtonExit :
			UIEventListener.Get( btnExit ).onClick = OnClickExit;
			btnCenterOk.SetActive ( true );

			btnExit.SetActive(true);
			
			btnOk.SetActive ( false );
			btnCancel.SetActive ( false );
			
			btnSwitCancel.SetActive ( false );
			btnSwitchOk.SetActive ( false );
			break;
		default:
			btnCenterOk.SetActive ( true );
			btnOk.SetActive ( false );
			btnCancel.SetActive ( false );

			btnSwitCancel.SetActive ( false );
			btnSwitchOk.SetActive ( false );

			btnExit.SetActive(false);
			break;
		}
		
		labelTitle.text = data.title;
		label.text = data.text;
		
		mActivatedData = data;

		Vector3 pos = transform.localPosition;
		// On-top requests move to the manager's maximum layer depth on z; other requests keep the
		// current z.
		pos.z = (data.is_on_top)? UIPopupPanelManager.MaxLayerDepth : pos.z;
		transform.localPosition = pos;
	}
	
	protected override void OnOut ()
	{
		// Staged callbacks are wiped on close, so the next caller starts from an empty set.
		Clear();

		labelTitle.text = string.Empty;
		label.text = string.Empty;
		
		mActivatedData = null;

		base.OnOut (); 
	}
	
	public void ShowOnTop( PopupMsgType dp_type, string msg_title, string msg_text   )
	{
		PopupData data = new PopupData();
		//!< 상태별 팝업의 초기화 과정
		data.title	= msg_title;
		data.text	= msg_text;
		data.type	= dp_type;
		data.data1	= mData1;
		data.data2	= mData2;
		data.del_int		= mIntCallback;
		data.del_arg		= mArgCallback;
		data.del_bool		= mBoolCallback;
		data.del_void		= mBaseCallback;
		data.del_string		= mStringCallback;
		data.del_IntString	= mIntStringCallback;
		data.del_DefineString  = mDefineStringCallback;
		// This flag is the only field that differs from what Show builds.
		data.is_on_top		= true;
		
		queueReserved.Enqueue( data );
		
		// If the panel is inactive, it plays as a new popup. If it is active and not already
		// leaving, the request on screen is queued behind the new one and the panel closes, so the
		// queue holds [new, displaced] and the next OnIn takes the on-top request first.
		if ( ! this.gameObject.activeSelf )
		{
			UIPopupPanelManager.PlayPopup( this );
		}
		else
		{
			UIPopupPanelManager.Play ( this );
			if ( ! m_isOut )
			{
				if ( mActivatedData != null )
				{
					queueReserved.Enqueue( mActivatedData );
					UIPopupPanelManager.Play( this );
				}
				Out();
			}
		}

	}

	public void Show ( PopupMsgType dp_type, string msg_title, string msg_text   )
	{
		PopupData data = new PopupData();

		//!< 상태별 팝업의 초기화 과정
		data.title	= msg_title;
		data.text	= msg_text;
		data.type	= dp_type;
		data.data1	= mData1;
		data.data2	= mData2;
		data.del_int		= mIntCallback;
		data.del_arg		= mArgCallback;
		data.del_bool		= mBoolCallback;
		data.del_void		= mBaseCallback;
		data.del_string		= mStringCallback;
		data.del_IntString	= mIntStringCallback;
		data.del_DefineString  = mDefineStringCallback;

		queueReserved.Enqueue( data );
		
		if ( ! this.gameObject.activeSelf )
		{
			UIPopupPanelManager.PlayPopup( this );
		}
		else
		{
			UIPopupPanelManager.Play ( this );
		}
	}
	
	protected void OnClick ( GameObject clicked )
	{
		// OK drops any cancel callback so that it cannot fire for this request.
		mCancelCallback = null;
		Out();

		// Only the first non-null callback in this fixed order runs. data1 and data2 are cast back
		// to the types their overload stored; for example, SetCallback(VoidArgDelegate, 7) boxes 7
		// in data1, and del_arg receives 7.
		if ( mActivatedData.del_bool != null )
		{
			mActivatedData.del_bool( (bool)mActivatedData.data1 );
		}
		else if ( mActivatedData.del_int != null )
		{
			// This overload accepts objects, but the casts here need both values to be boxed ints.
			mActivatedData.del_int( (int)mActivatedData.data1, (int)mActivatedData.data2 );
		}
		else if ( mActivatedData.del_arg != null )
		{
			mActivatedData.del_arg( (int)mActivatedData.data1 );
		}
		else if ( mActivatedData.del_string != null )
		{
			mActivatedData.del_string( (string)mActivatedData.data1 );
		}
		else if ( mActivatedData.del_void != null )
		{
			mActivatedData.del_void();
		}
		else if ( mActivatedData.del_IntString != null )
		{
			mActivatedData.del_IntString( (int)mActivatedData.data1, (string)mActivatedData.data2 );
		}
		else if ( mActivatedData.del_DefineString != null )
		{
			mActivatedData.del_DefineString( mActivatedData.data1 );
		}
		
	}

	private void OnClickExit( GameObject clicked )
	{
		
		Out ();
		
		if ( mCancelCallback != null )
		{
			mCancelCallback();
			mCancelCallback = null;
		}
	}
	
	public void Clear()
	{
		mBoolCallback = null;
		mIntCallback = null;
		mBaseCallback = null;
		mStringCallback = null;
		mArgCallback = null;
		mIntStringCallback = null;
		mDefineStringCallback = null;
		
		mData1 = null;
		mData2 = null;
		// In the Title scene the centre button text comes from KeyTextReader; in other scenes it
		// comes from Localization.
		if (Application.loadedLevelName == "Title")
			labelCenterOk.text = KeyTextReader.Instance.Get("Popup_Btn");
		else
			labelCenterOk.text = Localization.Localize("Popup_Btn");
	}
	
	public void SetCallback( Defines.VoidBoolDelegate callback, bool data )
	{
		// Each overload clears every staged callback first, so only one callback is set per
		// request.
		Clear();
		mData1 = data;
		mBoolCallback = callback;
	}

	public void SetCallback( Defines.VoidoObjectDelegate callback, object data )
	{
		Clear();
		mData1 = data;
		mDefineStringCallback = callback;
	}
	
	public void SetCallback( Defines.VoidArgDelegate callback, int arg )
	{
		Clear();
		mData1 = arg;
		mArgCallback = callback;
	}
	
	public void SetCallback( Defines.VoidArg2Delegate callback, object data1, object data2 )
	{
		Clear();
		mData1 = data1;
		mData2 = data2;
		mIntCallback = callback;
	}
	
	public void SetCallback( Defines.VoidStringDelegate callback, string data )
	{
		Clear();
		mData1 = data;
		mStringCallback = callback;
	}
	
	public void SetCallback( Defines.VoidDelegate callback )
	{
		Clear();
		mBaseCallback = callback;
	}
	
	public void SetCallback( Defines.VoidSArgString2Delegate callback, object data1, object data2 )
	{
		Clear();
		mData1 = data1;
		mData2 = data2;
		mIntStringCallback = callback;
	}
	
	/// <summary>
	/// Unlike SetCallback, this does not call Clear, and Clear does not reset it.
	/// </summary>
	public void SetCancelCallback( Defines.VoidDelegate callback )
	{
		mCancelCallback = callback;
	}
	
	/// <summary>
	/// The next Clear or SetCallback overwrites this text, so call it after them.
	/// </summary>
	public void SetCenterBtnText( string data )
	{
		labelCenterOk.text = data;
	}
	
	protected void ClickedCancelButton()
	{
		if( isKeydownEscape() == true )
			OnClickExit(btnCancel);
	}

	/// <summary>
	/// Escape is polled on each fixed step and acts as cancel.
	/// </summary>
	private void FixedUpdate()
	{
		ClickedCancelButton();
	}
	
	/// <summary>
	/// One queued popup request; its callback fields mirror the panel's staging fields at the
	/// moment of Show.
	/// </summary>
	private class PopupData
	{
		public Defines.VoidBoolDelegate				del_bool;
		public Defines.VoidArg2Delegate				del_int;
		public Defines.VoidDelegate					del_void;
		public Defines.VoidStringDelegate			del_string;
		public Defines.VoidSArgString2Delegate		del_IntString;
		public Defines.VoidoObjectDelegate	        del_DefineString;
		public Defines.VoidArgDelegate				del_arg;
		
		public string			title;
		public string 			text;
		public PopupMsgType		type;
		public object			data1;
		public object			data2;
		public bool				is_on_top;
	}
}
