/*
 * Shows the Billion stage result popup with the record time and fireworks, then hands off to the
 * result flow. Show stores the best-score flag and opens the panel; OnIn reapplies that flag and
 * the cut-in atlas each time the panel comes in. When the drop animation ends, the crackers start
 * one at a time in random order, and each restarts itself from its callback. Leaving cancels
 * pending starts and clears every cracker. Both buttons hand off to the rate popup when it is
 * showable, or else straight to the area result process.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPopupBillionSuccess : UIPopupDropAniPanel
{
    [SerializeField]
    private GameObject btnNext;
    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private UILabel labelTitle;
	[SerializeField]
	private GameScore gameScore;
    [SerializeField]
    private GameObject objRootBestScore;
    [SerializeField]
    private GameObject objRootNormalScore;

    [SerializeField]
    private UISprite m_sprContent;
    [SerializeField]
    private UISprite m_sprContentNewClear;
    
	[SerializeField]
	private FireCracker[] fireCrackers;
	private bool m_is_best_score;

	/// <summary>
	/// Holds the cracker indexes still waiting for their first play in the current round.
	/// </summary>
	List<int> listRandomIndex = new List<int>();

    void Awake()
    {
        mLayerValue = 256;

        UIEventListener.Get(btnNext).onClick		= OnClick;
        UIEventListener.Get(btnExit).onClick		= OnClick;
    }

    protected override void OnDropEnd()
    {
        base.OnDropEnd();
		StartFireworks();
        AudioResources.Instance.Play(Defines.SEType.Map_Clap);
    }

	protected override void OnOutStart()
	{
		base.OnOutStart();

		CancelInvoke("IvkPlayFireworks");
	}

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
        if(m_sprContent !=null)
        {
            m_sprContent.atlas = PhaseManager.Instance.GetCutinAtlas;
            m_sprContent.MakePixelPerfect();

            m_sprContentNewClear.atlas = PhaseManager.Instance.GetCutinAtlas;
            m_sprContentNewClear.MakePixelPerfect();
        }
        
        // Reapplies the best or normal score root from the flag stored by Show.
        UpdateList();
	}

	protected override void OnOut()
	{
		base.OnOut();

		for (int i = 0, imax = fireCrackers.Length; i < imax; ++i)
		{
			fireCrackers[i].Clear();
		}
	}

    public void Show(float record_time, bool is_best_score)
    {
        m_is_best_score = is_best_score;
		labelTitle.text = Localization.Localize("Billion_Stage");
		// The time is scaled by 100 and truncated, so 12.345 seconds becomes 1234.
		int score_value = (int) (record_time * 100);
		gameScore.UpdateScore(0, score_value);
        objRootBestScore.SetActive(is_best_score);
        objRootNormalScore.SetActive(!is_best_score);

        UIPopupPanelManager.PlayPopup(this);
    }

    public void UpdateList()
    {
        objRootBestScore.SetActive(m_is_best_score);
        objRootNormalScore.SetActive(!m_is_best_score);
    }

	void StartFireworks()
	{
		// Refilled with 0..n-1 on each drop end, so every cracker gets one first play per round.
		listRandomIndex.Clear();
		int max = fireCrackers.Length;
		for (int i = 0; i < max; ++i)
		{
			listRandomIndex.Add(i);
			fireCrackers[i].SetCallback(OnCallback);
		}

		IvkPlayFireworks();
	}

	void IvkPlayFireworks()
	{
		// Each call plays one random unplayed cracker and schedules the next 0.3 s later; with
		// four crackers the first plays span 0.9 s.
		int rand_idx = Random.Range(0, listRandomIndex.Count);
		int idx = listRandomIndex[rand_idx];
		listRandomIndex.Remove(idx);
		fireCrackers[idx].Play(0f, Vector3.zero);

		if (listRandomIndex.Count > 0)
			Invoke("IvkPlayFireworks", 0.3f);
	}

	void OnCallback(FireCracker cracker)
	{
		cracker.Clear();
		// A finished cracker restarts after a random 0 to 0.3 s delay, so the fireworks loop until
		// OnOut clears them.
		cracker.Play(Random.Range(0f, 0.3f), Vector3.zero);
	}

    private void OnClick(GameObject clicked)
    {
        // Both buttons pass this panel's layer value and a result code: 0 for next and 1 for exit.
        // The rate popup receives the same pair when it is shown instead.
        PanelPopupRate popup_rate = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Rate) as PanelPopupRate;

        if (clicked == btnNext)
        {
            Out();
            if (popup_rate.IsShowable())
            {
                popup_rate.Show(mLayerValue, 0);
            }
            else
            {
                AreaManager.Instance.ExeResultProcess(mLayerValue, 0);
            }
        }
        else if (clicked == btnExit)
        {
            Out();
            OutGameUI.Instance.Slide(OutGameUI.SlideType.ReadyEnd);
            if (popup_rate.IsShowable())
            {
                popup_rate.Show(mLayerValue, 1);
            }
            else
            {
    			AreaManager.Instance.ExeResultProcess(mLayerValue, 1);
            }
        }
    }

    private void FixedUpdate()
    {
        if(isKeydownEscape()) {
            OnClick(btnExit);
        }
    }
}
