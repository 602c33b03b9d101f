/*
 * Weekly ranking popup that merges server lap times with NPC records, sorts them and feeds a
 * recycled scroll list. Show builds mListInfo and defers the sort to IvkActivate through Invoke
 * with zero delay. IvkActivate moves the main player's record out of the list into the fixed
 * itemMine row and remembers its rank, so OnChangeIndex has to shift every later rank by one.
 * OnOut clears the widgets, the list and any pending IvkActivate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using WWWObject = WWWManager.WWWObject;

public class PanelPopupWeeklyRanking : UIPopupDropAniPanel
{
    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private UIDraggablePanel2 scroll;
    [SerializeField]
    private WeeklyRankingPlayerItem itemMine;

    /// <summary>
    /// One-based rank of the main player, or int.MaxValue when the player is absent so that no row
    /// gets shifted.
    /// </summary>
    private int mMainRanking;

    private List<Defines.RecordData> mListInfo = new List<Defines.RecordData>();

    void Awake()
    {
        mLayerValue = 1<<17;
        UIEventListener.Get(btnExit).onClick = OnClick;

    }

    protected override void OnOut()
    {
        List<UIListItem> list = scroll.List;
        for (int i = 0, max = list.Count; i < max; ++i)
        {
            // Each recycled target is cleared before RemoveAll so that no widget keeps old player
            // data.
            list[i].Target.GetComponent<WeeklyRankingPlayerItem>().Clear();
        }
        scroll.RemoveAll();
        mListInfo.Clear();
        CancelInvoke("IvkActivate");

        base.OnOut();
    }

    public void Show(int mission_id, NetCommon.RabTimeData[] array)
    {
        mListInfo.Clear();
        if (array != null)
        {
            for (int i = 0, max = array.Length; i < max; ++i)
            {
                Defines.RecordData data = new Defines.RecordData();
                // Each server entry gets a UID and a lap time; its other fields keep their Init
                // defaults.
                data.Init();
                data.uid = array[i].UID;
                data.lap_time = AreaManager.LapTime(array[i].RabTime);
                mListInfo.Add(data);
            }
        }

        // NPC records are refreshed for this mission before they are appended, so they take part
        // in the sort.
        AccountManager.Instance.UpdateNPCRecord(mission_id);
        List<Defines.RecordData> npcs = AccountManager.Instance.GetNPCRecords();
        mListInfo.AddRange(npcs);

        Invoke("IvkActivate", 0f);

        UIPopupPanelManager.PlayPopup(this);
    }
    private void IvkActivate()
    {
        // Ascending lap time, so the fastest entry gets rank 1.
        mListInfo.Sort((left,right)=> { return left.lap_time.CompareTo(right.lap_time); });

        string uid_main = AccountManager.Instance.MainPlayer.UID;

        mMainRanking = int.MaxValue;
        Defines.RecordData dataMain = mListInfo.Find((r) => { return (r.uid == uid_main); });
        if (dataMain != null)
        {
            // The rank is taken before the removal. For example, at sorted index 2 the main player
            // is rank 3, and the remaining list then holds only other entries.
            mMainRanking = mListInfo.IndexOf(dataMain) + 1;
            itemMine.SetData(mMainRanking, AccountManager.Instance.MainPlayer, dataMain.lap_time);
            mListInfo.Remove(dataMain);
        }
        scroll.Init(mListInfo.Count, OnChangeIndex);
    }

    private void OnChangeIndex(UIListItem item, int index)
    {
        if (mListInfo.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }

        item.Target.SetActive(true);
        item.Target.name = index.ToString();
        WeeklyRankingPlayerItem widget = item.Target.GetComponent<WeeklyRankingPlayerItem>();
        if (widget != null)
        {
            int ranking = index + 1;
            // Skips the main player's rank. With mMainRanking 3, indexes 0 and 1 show ranks 1 and
            // 2, and index 2 shows 4 instead of 3.
            if (mMainRanking <= ranking)
            {
                ++ranking;
            }

            Defines.PlayerInfo playerInfo = null;
            // Entries with no UID are resolved through GetNPCInfo, keyed by their stage_score
            // value.
            if (!(string.IsNullOrEmpty(mListInfo[index].uid)))
            {
                playerInfo = AccountManager.Instance.GetPlayerInfo(mListInfo[index].uid);
            }
            else
            {
                playerInfo = AccountManager.Instance.GetNPCInfo(mListInfo[index].stage_score.Value);
            }

            widget.SetData(ranking, playerInfo, mListInfo[index].lap_time);
        }
    }


    private void OnClick(GameObject clicked)
    {
        Out();
        // Closing also ends the current area step with 0.
        AreaManager.Instance.StepEnd(0);
    }
    
    void FixedUpdate()
    {
        if( isKeydownEscape() )
            OnClick( btnExit );
    }
}
