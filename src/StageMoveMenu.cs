/*
 * Slides the previous and next page buttons in and out and shows a scratch event icon next to
 * them. SlideLeft and SlideRight keep the visible state and return the clip length. When a
 * slide-in finishes, ShowEventScrach updates both icons. CheckEventScratchData sets which sides
 * may show an icon from a direction bit mask, and it takes effect at the next slide-in end.
 * ClearEventScratchData hides both icons at once.
 */
using UnityEngine;

public class StageMoveMenu : MonoBehaviour {
	[SerializeField] private Animation	aniBtnPrev;
	[SerializeField] private Animation	aniBtnNext;

	public GameObject btnPrev;
	public GameObject btnNext;

	public GameObject ScrathcPrev;
	public GameObject ScrathcNext;


	public UISprite spriteScrathcPrev;
	public UISprite spriteScrathcNext;

	private bool 		isLeftVisible;
	private bool 		isRightVisible;

	private bool		isLeftScratchVisible;
	private bool		isRightScratchVisible;

	/// <summary>
	/// Returns 0 when already in the requested state. The left button plays its clip in reverse to
	/// come in, and the right button plays it forward.
	/// </summary>
	public float SlideLeft(bool to_in)
	{
		if(isLeftVisible == to_in) {
			return 0f;
		}

		isLeftVisible = to_in;

		if(to_in) {

			ActiveAnimation ani = ActiveAnimation.Play(aniBtnPrev, "MapPageBtnSlide", AnimationOrTween.Direction.Reverse);
			// Only slide-ins register the end callback, so a slide-out does not update the icons.
			ani.onFinished = this.OnAniEnd;

		} 
		else
		{
			ActiveAnimation.Play(aniBtnPrev, "MapPageBtnSlide", AnimationOrTween.Direction.Forward);
		}


		return aniBtnPrev["MapPageBtnSlide"].length;
	}

	public float SlideRight(bool to_in)
	{
		if(isRightVisible == to_in) {
			return 0f;
		}
		
		isRightVisible = to_in;
		
		if(to_in) {

			ActiveAnimation ani = ActiveAnimation.Play(aniBtnNext, "MapPageBtnSlide", AnimationOrTween.Direction.Forward);
			ani.onFinished = this.OnAniEnd;
		} 
		else
		{
			ActiveAnimation.Play(aniBtnNext, "MapPageBtnSlide", AnimationOrTween.Direction.Reverse);
		}

		return aniBtnPrev["MapPageBtnSlide"].length;
	}
	
	private void OnAniEnd(ActiveAnimation ani)
	{
		ShowEventScrach();
	}
	
	private void ShowEventScrach()
	{
		bool visible = true;

		// Scratch state 2 uses the silver icon on both sides, and any other state uses gold.
		if (AccountManager.Instance.MainPlayer.event_ScrachState == 2) {
			spriteScrathcPrev.spriteName = "IconScratch_Silver";
			spriteScrathcNext.spriteName = "IconScratch_Silver";
		} else {
			spriteScrathcPrev.spriteName = "IconScratch_Gold";
			spriteScrathcNext.spriteName = "IconScratch_Gold";
		
		}



		// An icon shows only when its side is allowed and its button is currently slid in.
		// SetActive is called only when the state changes.
		bool visiblePrev = isLeftScratchVisible 	&& (isLeftVisible == visible);
		if (ScrathcPrev.activeSelf != visiblePrev) {
			ScrathcPrev.SetActive(visiblePrev);
		}

		bool visibleNext = isRightScratchVisible    && (isRightVisible == visible);
		if (ScrathcNext.activeSelf != visibleNext) {
			ScrathcNext.SetActive(visibleNext);
		}
	}

	public void CheckEventScratchData(int area_id)
	{
		int eventScratchDirection = AccountManager.Instance.GetEventScratchDirection(area_id);

		if (eventScratchDirection == (int)Defines.ScratchDirection.None) {
			ClearEventScratchData();

		} else {
			isLeftScratchVisible = isRightScratchVisible = false;

			// Each side is one bit of the direction mask, so a mask with both bits set allows both
			// icons.
			if ((eventScratchDirection & (int)Defines.ScratchDirection.Left) > 0)  isLeftScratchVisible  = true;
			if ((eventScratchDirection & (int)Defines.ScratchDirection.Right) > 0) isRightScratchVisible = true;
		}
	}

	public void ClearEventScratchData()
	{
		isLeftScratchVisible = isRightScratchVisible = false;
		ShowEventScrach();
	}
}
