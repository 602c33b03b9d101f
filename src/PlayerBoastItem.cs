/*
 * Player row for boast lists that adds a rank column and a score column to the base name and
 * photo. Its overloads fill them with a numeric score, a lap time formatted through a localized
 * pattern, or an area name with an empty rank.
 */
using UnityEngine;


public class PlayerBoastItem : PlayerItem
{
    [SerializeField]
    private UILabel labelRank;
    [SerializeField]
    private UILabel labelScore;

	public void SetData(Defines.PlayerInfo data,int score,int rank)
    {
		SetData (data);
        labelRank.text = rank.ToString();
		labelScore.text = GlobalData.GetMoneyString( score );
    }

	public void SetData(Defines.PlayerInfo data,float time,int rank)
	{
		SetData (data);
		labelRank.text = rank.ToString();
		labelScore.text = string.Format(Localization.Localize("Popup_Ranking_LapTime"),time);
	}

    public void SetData(Defines.PlayerInfo data,int area_id)
    {
        SetData(data);
        labelRank.text = string.Empty;
        // GetAreaData must return data for area_id; its name fills the score column.
        labelScore.text = InfoManager.Instance.GetAreaData(area_id).name;
    }

    public override void Clear()
    {
        base.Clear();
    }
}
