/*
 * Implements an energy piece that carries a signed amount taken from its type code. The amount is
 * shown with a plus or minus prefix and a moves or seconds label that depends on the stage's clear
 * type. When damaged, the piece plays the energy effect, queues an energy event with the amount
 * after the effect's delay, and destroys itself. GetData copies this look into other widgets.
 */
using UnityEngine;

public class PieceEnergy : Piece
{   
    public const int AMOUNT_VALUE = 10;
    public const string PREFIX_PLUS = "energy+_";
    public const string PREFIX_MINUS = "energy-_";
    private const string TURN_PLUS = "turnPieceTxt_1";
    private const string TURN_MINUS = "turnPieceTxt_2";

    private const string TIME_PLUS = "turnPieceTxt_3";
    private const string TIME_MINUS = "turnPieceTxt_4";

    [SerializeField]
    private CountDisplay countDisplay;
	[SerializeField]
	private UILabel m_strTurn;
    private int mAmount;

    /// <summary>
    /// Copies the current sprite, label text, prefix and amount into widgets the caller supplies;
    /// only their contents change.
    /// </summary>
    public void GetData(ref UISprite shape, ref UILabel text, ref CountDisplay display)
    {
        shape.spriteName = sprShape.spriteName;
        shape.MakePixelPerfect();
        text.text = m_strTurn.text;
        display.prefix = countDisplay.prefix;
        display.SetValue(mAmount);
    }

    public override void Activate(int type, Defines.ObjectInfo coin_info, Tile tile, float diff_height)
    {
        // The last two digits hold the amount, and values above 10 stand for negatives: 105 gives
        // +5, 110 gives +10 and 113 gives -3.
        mAmount = type % 100;
        if (mAmount > AMOUNT_VALUE)
            mAmount = -(mAmount - AMOUNT_VALUE);
        base.Activate(type, coin_info, tile, diff_height);
    }

    protected override bool SetDamage(Defines.PieceType force_type, int sync)
    {
        // Ignores a repeat hit from the same or an earlier sync, so one chain of damage removes
        // the piece only once.
        if (mActivatedSync >= sync)
            return false;

        mWillDestory = true;
        SetActivatedSync(sync);

        // The energy event waits for the effect's returned duration; in bonus mode no energy event
        // is queued at all.
        float delay = EffectManager.Instance.AddEnergyEffect(CurrTile.Position, this);
        if (!StageManager.IsBonusMode)
        {
            EventManager.Instance.AddEnergyEvent(sync, mAmount, delay);
        }

        // The tile underneath is damaged only when a force type is given.
        if (force_type != Defines.PieceType.None)
            CurrTile.SetDamage();

        DestroyObject();
        return true;
    }

	public override void Clear ()
	{
		base.Clear ();
		mAmount = 0;
	}

    public override void DestroyObject()
    {
        // Removing a non-negative piece advances only the first unfinished achievement tier (10,
        // then 50, then 200); negative pieces count toward none.
        if (mAmount >= 0)
        {
            if (!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveEnergyBlock_10))
            {
                CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveEnergyBlock_10, 1, Defines.AchieveType.RemoveEnergyBlock_50);
            }
            else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveEnergyBlock_50))
            {
                CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveEnergyBlock_50, 1, Defines.AchieveType.RemoveEnergyBlock_200);
            }
            else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveEnergyBlock_200))
            {
                CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveEnergyBlock_200, 1, Defines.AchieveType.None);
            }
        }

        AudioResources.Instance.Play(Defines.SEType.Piece_Energy);
        base.DestroyObject();
    }

    public override float MoveOut()
    {
        float duration = base.MoveOut();

        return duration;
    }

    protected override void UpdateShape()
    {
        PieceData data = InfoManager.Instance.GetPieceData(IsAllColorMode ? (int)Defines.ColorType.MAX : (int)mInfos.type);
        sprShape.spriteName = data.energy_img;
        sprShape.MakePixelPerfect();

        if (mAmount >= 0)
        {
            countDisplay.prefix = PREFIX_PLUS;

			// Both branches choose the label by clear type; only the prefix depends on the sign.
			if (StageManager.Complete_Type == StageJsonData.ClearType.Turn)
				m_strTurn.text = Localization.Localize ("Turn_Moves");
			else
				m_strTurn.text = Localization.Localize ("Turn_Secs");

        }
        else
        {
            countDisplay.prefix = PREFIX_MINUS;

			if (StageManager.Complete_Type == StageJsonData.ClearType.Turn)
				m_strTurn.text = Localization.Localize ("Turn_Moves");
			else
				m_strTurn.text = Localization.Localize ("Turn_Secs");
        }

        countDisplay.SetValue(mAmount);
    }

    protected override void UpdateSprDepth(bool set_upper)
    {
        base.UpdateSprDepth(set_upper);

		// The count and the label draw one depth above the shape, so they stay on top of it.
		int depth = sprShape.depth;
		countDisplay.UpdateDepth (depth + 1);
		m_strTurn.depth = depth + 1;
    }

    public override bool IsShufflable()
    {
        return false;
    }
}
