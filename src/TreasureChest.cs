/*
 * Scratch event chest built on Player, reusing obj and trans but skipping the heart sprite lookup.
 * OnEnable picks a silver or gold icon from the account's scratch state each time the chest is
 * enabled. Play shows the chest and its star and runs "StageIcon_ScratchOn" forward or back, and
 * OnAniEnd hides the star. TreasurePlay adds the popup sound and returns the clip length.
 */
using UnityEngine;
using System.Collections;
using System;

public class TreasureChest : Player 
{
	[SerializeField]
	private UISprite spriteScratchImage;
    [SerializeField]
    private GameObject SpriteStar;

	public TimeSpan RemainTime;
	public TimeSpan GetRemainTime { get { return RemainTime; } }

	protected override void Awaken() {
		if (mIsAwaken) return;
		mIsAwaken = true;

		obj = gameObject;
		trans = transform;
	}

	void Start () {
	}

	void OnEnable()
	{
		// State 2 gives silver and any other value gold; pooled chests refresh when
		// GetEmptyTreasureChest reactivates them.
		if(AccountManager.Instance.MainPlayer.event_ScrachState == 2)
			spriteScratchImage.spriteName = "IconScratch_Silver";
		else
			spriteScratchImage.spriteName = "IconScratch_Gold";
	}


	public void SetPosChest(Vector3 pos)
	{
		trans.localPosition = pos;
	}
		
	public float TreasurePlay( bool is_show )
	{
		Play(is_show);

		AudioResources.Instance.Play (Defines.SEType.StageIconPopup);

		animation.playAutomatically = false;

		// Duration so the caller can wait for the chest animation.
		return aniObj["StageIcon_ScratchOn"].length;
	}

	/// <summary>
	/// Player.Play is not virtual, so calls through a Player reference run the "Popup" version, not
	/// this one.
	/// </summary>
	public void Play(bool is_show)
	{
        gameObject.SetActive(true);
        if (SpriteStar.activeSelf ==false)
            SpriteStar.SetActive(true);

		if (is_show)
		{
			ActiveAnimation anim = ActiveAnimation.Play(aniObj, "StageIcon_ScratchOn", AnimationOrTween.Direction.Forward);
			anim.onFinished = OnAniEnd;
        }
        else
        { 
            ActiveAnimation anim = ActiveAnimation.Play(aniObj, "StageIcon_ScratchOn", AnimationOrTween.Direction.Reverse);
            anim.onFinished = OnAniEnd;
        }
    }
    /// <summary>
    /// Hides the star after a 0.7 s delay.
    /// </summary>
    IEnumerator OnAniEndDesable()
    {
        yield return new WaitForSeconds(0.7f);
        if (SpriteStar.activeSelf == true)
            SpriteStar.SetActive(false);
    }
	private void OnAniEnd(ActiveAnimation ani)
	{
        if (SpriteStar.activeSelf == true)
            SpriteStar.SetActive(false);

        StopCoroutine("OnAniEndDesable");

	}
}
