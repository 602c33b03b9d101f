using System;

/// <summary>
/// The goals of the stage in play: money against targetScore, every roll tile flipped (no mass
/// left), and the cod targets counted down as pieces are destroyed.
/// </summary>
public class StageGoalManager
{
	private static StageGoalManager m_instance = null;

	private Func<int> mGetMassCount;
	private Action<int, int, int> mOnUpdateGoal;
	private LevelJsonData mLevelData;
	// Remaining count per cod target; a copy, so the level data keeps its own counts.
	private LevelJsonData.SpecificTarget[] mTargets;

	public static StageGoalManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new StageGoalManager();
			}
			return m_instance;
		}
	}

	public LevelJsonData ActivatedLevelData { get { return mLevelData; } }

	/// <summary>
	/// get_mass_count gives the roll tiles still to flip; on_update_goal gets (piece type, target
	/// colour, remaining count) whenever a target counts down.
	/// </summary>
	public void Initialize(Func<int> get_mass_count, Action<int, int, int> on_update_goal)
	{
		mGetMassCount = get_mass_count;
		mOnUpdateGoal = on_update_goal;
	}

	public void SetData(LevelJsonData level_data)
	{
		mLevelData = level_data;
		mTargets = (level_data.codData != null) ? (LevelJsonData.SpecificTarget[])level_data.codData.Clone() : null;
	}

	/// <summary>
	/// A destroyed piece counts for each open target of its type whose colour is ALL or its own;
	/// an all-colour piece counts for any colour.
	/// </summary>
	public void CompleteData(Defines.PieceType piece_type, Defines.ColorType color_type, bool is_all_color)
	{
		if (mTargets == null)
			return;

		for (int i = 0; i < mTargets.Length; ++i)
		{
			if (mTargets[i].count <= 0 || mTargets[i].piece_type != piece_type)
				continue;

			if (!is_all_color && mTargets[i].color_type != Defines.ColorType.ALL && mTargets[i].color_type != color_type)
				continue;

			mTargets[i].count--;
			mOnUpdateGoal((int)piece_type, (int)mTargets[i].color_type, mTargets[i].count);
		}
	}

	public bool IsNotEnoughCOD()
	{
		if (mTargets == null)
			return false;

		for (int i = 0; i < mTargets.Length; ++i)
		{
			if (mTargets[i].count > 0)
				return true;
		}
		return false;
	}

	public bool IsCompleteGoals(int money)
	{
		return money >= mLevelData.targetScore && mGetMassCount() == 0 && !IsNotEnoughCOD();
	}

	public void Clear()
	{
		mLevelData = null;
		mTargets = null;
	}
}
