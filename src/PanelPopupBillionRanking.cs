/*
 * Ranking popup for a billion stage, ordered by lap time. Show loads the stage data and remaining
 * time, then builds the list one Invoke later. IvkActivate gathers player records that have a real
 * lap time, NPC records and the main player's own record. It sorts them, shows the main player's
 * rank in a separate row, and feeds the remaining entries to a recycling scroll list. OnOut clears
 * rows and data. The buttons either move on to the ready popup or close the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Defines;

public class PanelPopupBillionRanking : UIPopupDropAniPanel
{
    [SerializeField] private UIDraggablePanel2 scroll;
    [SerializeField] private BillionRankingPlayerItem itemMine;
    [SerializeField] private GameObject btnExit;
    [SerializeField] private GameObject btnStart;
    [SerializeField] private UILabel labelSubTitle;
    [SerializeField] private UILabel labelEnd;
    [SerializeField] private UISprite SpriteBackColor;

    /// <summary>
    /// This is a 1-based rank. OnChangeIndex uses it to skip the main player's number in the scroll
    /// rows.
    /// </summary>
    private int mMainRanking;
    private BillionStageData mActivatedBillion;
    private int mRemainTime;

    private List<RecordData> mListInfo = new List<RecordData>();

    private void Awake()
    {
        mLayerValue = 1 << 22;

        UIEventListener.Get(btnExit).onClick = OnClick;
        UIEventListener.Get(btnStart).onClick = OnClick;
    }

    private void Start()
    {
        labelSubTitle.text = string.Format(Localization.Localize("Popup_BillionRanking_SubTitle"), Localization.Localize("Cash_Name"));
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
        if (mActivatedBillion != null)
        {
            // timeLeft comes out as mRemainTime seconds, because the same Now is added and then
            // subtracted.
            DateTime date = DateTime.Now.AddSeconds(mRemainTime);
            TimeSpan timeLeft = date - DateTime.Now;
            // Under one minute, the bare "{0}" format is used. Otherwise the localized end text
            // wraps the time.
            string txLeft = timeLeft.TotalMinutes < 1.0 ? "{0}" : Localization.Localize("Popup_BillionRanking_End");
            labelEnd.text = GlobalData.GetLeftTime(txLeft, timeLeft, false, true);
        }
        else
            labelEnd.gameObject.SetActive(false);

        if (mActivatedBillion != null)
            AccountManager.Instance.UpdateNPCRecord(mActivatedBillion.mission_id);
    }

    protected override void OnOut()
    {
        // Each pooled row is cleared before RemoveAll, so no row keeps old data.
        mActivatedBillion = null;
        List<UIListItem> list = scroll.List;
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            list[i].Target.GetComponent<BillionRankingPlayerItem>().Clear();
        }
        scroll.RemoveAll();

        mListInfo.Clear();
        // A pending build is cancelled so it cannot refill the list after the popup has gone out.
        CancelInvoke("IvkActivate");

        base.OnOut();
    }

    public void Show(int mission_id, int remain_time)
    {
        mActivatedBillion = InfoManager.Instance.GetBillionStageData(mission_id);
        mRemainTime = remain_time;
        UpdateList();
        UIPopupPanelManager.PlayPopup(this);
        // Opening the ranking also ends the BILLION_SELECTOR step, and the exit button ends it
        // again.
        AreaManager.Instance.StepEnd((int)GlobalData.NewStepDefine.BILLION_SELECTOR);
    }
    private void UpdateList()
    {
        mListInfo.Clear();
        // Repeated calls cancel any pending build, so mListInfo is filled once per update. The
        // build runs through Invoke with a zero delay rather than directly.
        CancelInvoke("IvkActivate");
        Invoke("IvkActivate", 0.0f);
    }
    private void IvkActivate()
    {
        RecordData mainRecordData = null;
        float maxLapTime = InfoManager.Instance.GetDefaultLapTime();
        
        List<RecordData> recordClone = AccountManager.Instance.GetPlayerRecordsClone();
        for (int i = 0, imax = recordClone.Count; i < imax; ++i)
        {
            // Records still at the default lap time are skipped, as they have no real run.
            if(recordClone[i].lap_time != maxLapTime)
                mListInfo.Add(recordClone[i]);
        }

        mListInfo.AddRange(AccountManager.Instance.GetNPCRecords());
        MainPlayerInfo myInfo = AccountManager.Instance.MainPlayer;
        mainRecordData = new RecordData()
        {
            uid = myInfo.UID,
            lap_time = myInfo.lapTime,
        };
        mainRecordData.Init();

        mListInfo.Add(mainRecordData);
        // An ascending sort puts the shortest lap first. List.Sort is not stable, so equal lap
        // times may come in any order.
        mListInfo.Sort((RecordData left, RecordData right) => { return left.lap_time.CompareTo(right.lap_time); });
        
        // The rank is read while the main record is still in the list. It is then removed, so the
        // scroll shows only other entries.
        mMainRanking = mListInfo.IndexOf(mainRecordData) + 1;

        MainPlayerInfo myData = AccountManager.Instance.MainPlayer;
        itemMine.SetData(mMainRanking, myData, myData.lapTime, mActivatedBillion);

        mListInfo.Remove(mainRecordData);
        
        // Each row is filled on demand through OnChangeIndex.
        scroll.Init(mListInfo.Count, OnChangeIndex);
    }

    private void OnChangeIndex(UIListItem item, int index)
    {
        // An index beyond the data hides the row instead of filling it.
        if(mListInfo.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }

        item.Target.SetActive(true);
        item.Target.name = index.ToString();

        BillionRankingPlayerItem playerItem = item.Target.GetComponent<BillionRankingPlayerItem>();
        if(playerItem != null)
        {
            playerItem.Clear();
            
            int rankindex = index + 1;
            // Rows skip the main player's rank. With mMainRanking 3, indexes 0, 1 and 2 show ranks
            // 1, 2 and 4.
            if (mMainRanking <= rankindex)rankindex++;

            PlayerInfo playerInfo = null;
            if(!string.IsNullOrEmpty(mListInfo[index].uid))
                playerInfo = AccountManager.Instance.GetPlayerInfo(mListInfo[index].uid); // uid는 플레이어와 NPC를 구분
            else
                playerInfo = AccountManager.Instance.GetNPCInfo(mListInfo[index].stage_score.Value);

            playerItem.SetData(rankindex, playerInfo, mListInfo[index].lap_time, mActivatedBillion);
        }
    }

    private void OnClick(GameObject clicked)
    {
        if(btnStart == clicked)
        {
            Out();
            // Start closes this popup and hands the same stage data to the ready popup.
            PanelPopupBillionReady billionReady = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Billion_Ready) as PanelPopupBillionReady;
            billionReady.Show(mActivatedBillion);
        }
        else if(btnExit == clicked)
        {
            Out();
            OutGameUI.Instance.Slide(OutGameUI.SlideType.ReadyEnd);
            AreaManager.Instance.StepEnd((int)GlobalData.NewStepDefine.BILLION_SELECTOR);
        }
    }

    private void FixedUpdate()
    {
        // Escape takes the same path as the exit button.
        if (isKeydownEscape())
            OnClick(btnExit);
    }
}
