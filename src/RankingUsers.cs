/*
 * Builds the stage ranking from a copy of the account's player records plus the main player's
 * record. It sorts them by score, highest first, and fills rankingIcons in that order, clearing
 * slots that have no record.
 */
using UnityEngine;

public class RankingUsers : MonoBehaviour {
	#region Rank Icon
	[SerializeField] private RankingIcon[] rankingIcons;
	#endregion

	public void ShowRanking(int stage_id, int gained_money)
    {
        System.Collections.Generic.List<Defines.RecordData> lstRecords = AccountManager.Instance.GetPlayerRecordsClone();

        // The main player's record is raised to gained_money only when the gain is higher. The
        // score is changed on the returned record itself.
        Defines.RecordData mydata = AccountManager.Instance.GetMyRecordData(stage_id);

        if (mydata!=null) {
            if (gained_money >0 && mydata.stage_score.Value <gained_money) {
                mydata.stage_score.Value = gained_money;
            }
            lstRecords.Add(mydata);
        } else if (gained_money > 0) {
            // With no record and a positive gain, a new record for the main player is created.
            // With no record and no gain, the main player is left out.
            mydata = new Defines.RecordData() { uid = AccountManager.Instance.MainPlayer.UID };
            mydata.Init();
            mydata.stage_score.Value = gained_money;

            lstRecords.Add(mydata);
        }

        // Sorts highest first, e.g. 500, 300, 120. List.Sort is unstable, so tied scores have no
        // fixed order.
        lstRecords.Sort(delegate(Defines.RecordData left, Defines.RecordData right)
        {
            return right.stage_score.Value.CompareTo(left.stage_score.Value);
        }
        );

        // Slot i shows rank i + 1, and slots beyond the record count are cleared.
        for (int i = 0, iMax = rankingIcons.Length; i < iMax; ++i)
        {
            if (lstRecords.Count <= i)
            {
                rankingIcons[i].Clear();
            }
            else
            {
                //if NPC
                if (AccountManager.Instance.accountType == AccountManager.AccountType.eFacebook)
                {
                    Defines.PlayerInfo info = AccountManager.Instance.GetPlayerInfo(lstRecords[i].uid);
                    bool onoff = !AccountManager.Instance.IsBlockedPlayer(info);

                    rankingIcons[i].Activate(i + 1, info, lstRecords[i].stage_score.Value, onoff);
                }
                else
                {
                    rankingIcons[i].ActivateNPC(i + 1, lstRecords[i].uid, lstRecords[i].stage_score.Value, true);
                }
            }
        }
    }

	public void Clear()
	{		
		for(int i=0,iMax=rankingIcons.Length;i<iMax;++i)
			rankingIcons[i].Clear();	
	}
}
