/*
 * Runs the shortcut menu's slide in and out. Awake takes the first child of each animated button
 * as its clickable object and hides it. Sliding in plays the menu intro and then reveals the
 * buttons one by one, slideInDelay seconds apart. A click is mapped to a Type value by the
 * button's list index and passed to AreaManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShortcutMenu : MonoBehaviour {
	#region Internal Class & List
	/// <summary>
	/// Values from Notice up to Max line up with button indexes. OnClick never produces Max or
	/// BillionStage.
	/// </summary>
	public enum Type {
		Notice = 0,
		Ranking,
		Invite,
		Mail,
        Config,
		Max,
		BillionStage
	}
	#endregion

	private const float SLIDE_OUT_DELAY = 0.1f;

    private const string ANI_MENU_SLIDE_IN  = "OutgameUI_ShortcutMenus_Intro";
    private const string ANI_MENU_SLIDE_OUT = "OutgameUI_ShortcutMenus_Outro";

    [SerializeField] private Animation[] aniBtns;
    [SerializeField] private Animation   aniMenu;
    [SerializeField] private GameObject objNewMessage;

	private List<GameObject> listObjs = new List<GameObject>();
	
	private int slideCount;
	
	private bool isSlideIn;
	[SerializeField] private float slideInDelay = 0.2f;

	void Awake() {
		for(int i=0, iMax=aniBtns.Length;i<iMax;++i) {
			listObjs.Add(aniBtns[i].gameObject.transform.GetChild(0).gameObject);
		}
		
		for(int i=0, iMax=listObjs.Count;i<iMax;++i) {
			listObjs[i].SetActive(false);
			UIEventListener.Get(listObjs[i]).onClick = OnClick;
		}
		
		isSlideIn = false;
	}

	public void UpdateMessageBtnState() {
		objNewMessage.SetActive(AccountManager.Instance.MainPlayer.isHaveMessage);
	}
	
	/// <summary>
	/// Returns 0 when the menu is already in the requested state, otherwise the seconds the
	/// transition takes.
	/// </summary>
	public float Slide(bool slide_in) {
		if(isSlideIn == slide_in) {
			return 0f;
		}
		
		isSlideIn = slide_in;

		UpdateMessageBtnState();
		
		// Any change of state cancels a staggered reveal that is still pending.
		CancelInvoke("IvkSlideIn");
		if(slide_in) {
			ActiveAnimation.Play(aniMenu, ANI_MENU_SLIDE_IN, AnimationOrTween.Direction.Forward);
			for(int i=0, iMax=listObjs.Count;i<iMax;++i) {
				listObjs[i].SetActive(false);
			}
			slideCount = 0;
			IvkSlideIn();
			// With 5 buttons, a 0.2 s delay and a 0.3 s button clip, this is the larger of the
			// menu intro length and 4*0.2+0.3 = 1.1 s.
			return Mathf.Max(aniMenu[ANI_MENU_SLIDE_IN].length, ((aniBtns.Length-1) * slideInDelay) + aniBtns[0]["SlideInHorizontal"].length);
		}
        ActiveAnimation.Play(aniMenu, ANI_MENU_SLIDE_OUT, AnimationOrTween.Direction.Forward);
        return aniMenu[ANI_MENU_SLIDE_OUT].length;
	}	
	
	private void IvkSlideIn() {
		// Each call reveals the next button and schedules itself again until all aniBtns are
		// shown. It expects aniBtns to be non-empty.
		listObjs[slideCount].SetActive(true);
		ActiveAnimation.Play(aniBtns[slideCount], "SlideInHorizontal", AnimationOrTween.Direction.Forward);
		
		++slideCount;
		if(slideCount < aniBtns.Length) {
			Invoke("IvkSlideIn", slideInDelay);
		}
	}

	private void OnClick( GameObject clicked )
	{
		// Only the first Max list entries are compared with the clicked object.
		int cnt=(int)ShortcutMenu.Type.Max;
		for(int i=0, iMax=cnt;i<iMax;++i) {	
			if(clicked==listObjs[i] ) {
				AreaManager.Instance.OnClickShortcutMenu((ShortcutMenu.Type)i);
				break;
			}
		}	
	}
}
