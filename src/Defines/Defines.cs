namespace Defines
{
	public delegate void VoidDelegate();
	public delegate void VoidStringDelegate(string data);
	public delegate void VoidArgDelegate(int arg);
	public delegate void VoidArg2Delegate(int arg1, int arg2);
	public delegate void VoidBoolDelegate(bool data);
	public delegate void VoidSArgString2Delegate(int arg, string data);
	public delegate void VoidoObjectDelegate(object data);

	/// <summary>
	/// Board type codes (BaseObject.GetPieceTypeMode): blocks of 100 map onto their mode; any other
	/// code is cast as it is, so the enemy types are their own EnemyData ids.
	/// </summary>
	public enum PieceType
	{
		None = 0,
		NORMAL_MODE = 100,
		EVOLVING_MODE = 200,
		EVOLVING_MODE2 = 300,
		EVOLVING_PERSON_MODE = 400,
		EVOLVING_MODE3 = 500,
		QUESTION_MODE = 600,
		ENERGY_MODE = 700,
		ENERGY_MODE_MINUS = 711,
		DYNAMITE_MODE = 800,
		KEY_ICON_MODE = 900,
		LOCK_MODE = 1000,
		// The level's lock1/lock2 (rock) drops and the question piece's Rock/Rock2.
		ROCK_MODE = 1105,
		ROCK_MODE2 = 1115,
		ROCK_DROP_MODE = 1205,
		ROCK_DROP_MODE2 = 1215,
		ROCK_BRICK_MODE = 1300,
		FENCE_MODE = 1400,
		FENCE_MODE2 = 1500,
		GLASS_MODE = 1600,
		GLASS_MODE2 = 1610,
		GLASS_MODE3 = 1620,
		SHUTTER_MODE = 1700,
		// Not board codes: a blast that takes any object (FireObject's filter off) and a goal type.
		SPACE_MODE = 0,
		COD_BILLS_MODE = 1900,
	}

	// Clockwise; the opposite direction is 3 steps away (GameData.GetOppositeDir).
	public enum Direction
	{
		North,
		NorthEast,
		SouthEast,
		South,
		SouthWest,
		NorthWest,
		MAX,
	}

	// One bit per Direction, the opposite 3 bits away.
	public enum DirFilter
	{
		None = 0,
		North = 1,
		NorthEast = 2,
		SouthEast = 4,
		South = 8,
		SouthWest = 16,
		NorthWest = 32,
	}

	// Colours 0..colorNum-1 are the random seed; the piece table has a row per colour, ALL and MAX.
	public enum ColorType
	{
		None = -1,
		Yellow,
		Green,
		Blue,
		Red,
		// The colour change item casts 10 to a colour (StageManager.ProcessUseItem(10)).
		ALL = 10,
		MAX,
	}

	/// <summary>
	/// Upgrade steps, the keys of the piece upgrade table. A plain coin is not upgraded, so Coin and
	/// None are one value; InGameInput.GetUpgradeType returns step + 1 for the next upgrade.
	/// </summary>
	public enum CoinUpgrade
	{
		None = 0,
		Coin = 0,
		Bill,
		WadsofBill,
		GreatMen,
		Bills4Way,
	}

	/// <summary>
	/// EffectManager keeps one pool per value (EFFECT_TYPE_COUNT); CoinDead and BillDead are the
	/// first of their colour runs, offset by ColorType.
	/// </summary>
	public enum EffectType
	{
		RadialStar,
		BombSmoke,
		BombExplosion,
		Energy,
		ParticleCoin_Y,
		ParticleCoin_G,
		ParticleCoin_B,
		ParticleCoin_R,
		ParticleBill_Y,
		ParticleBill_G,
		ParticleBill_B,
		ParticleBill_R,
		ParticleRock1,
		ParticleRock2,
		ParticleGlass1,
		ParticleGlass2,
		ParticleGlass3,
		ShutterSmoke,
		Person,
		PieceFx,
		PersonBack,
		Brick,
		CoinDead = ParticleCoin_Y,
		BillDead = ParticleBill_Y,
	}

	/// <summary>
	/// Sound table ids. Input to Input5 follow each other (one per chain length); EventManager plays
	/// ids 51 to 54 by number.
	/// </summary>
	public enum SEType
	{
		CheckButton,
		BuyItem,
		DropPopup_Show,
		DropPopup_Hide,
		StageIconPopup,
		NoHeart,
		HeartGet,
		Map_Clap,
		Map_Star_0,
		Map_Star_1,
		Map_Star_2,
		Scratch,
		Timer,
		Input,
		Input2,
		Input3,
		Input4,
		Input5,
		Item_Cutin,
		Item_Use,
		Mass_Dead,
		Coin_Get,
		Piece_Bill_Create,
		Piece_Bill_Burst,
		Piece_Person_Create,
		Piece_Person_Burst,
		Piece_BombDead,
		Piece_Energy,
		Piece_EnergyGain,
		Piece_FenceRotate,
		Piece_GlassDamage,
		Piece_GlassDead,
		Piece_LockDead,
		Piece_RockDamage,
		Piece_RockDead,
		Piece_ShutterDead,
		QuestionIng,
		QuestionEnd,
	}

	/// <summary>
	/// None is the default "no next step". StageClearCount_Kid + area id names each area's entry, so
	/// the PerfectClear entries follow it in area order.
	/// </summary>
	public enum AchieveType
	{
		None,
		MakeBill1P_50,
		MakeBill1P_200,
		MakeBill2P_100,
		MakeBill2P_300,
		MakeBill2P_1000,
		MakeHero_50,
		MakeHero_100,
		MakeHero_500,
		StageClearCount_Kid,
		PerfectClear_NorthAmerica,
		PerfectClear_CenterAmerica,
		PerfectClear_Japan,
		PerfectClear_SouthAmerica,
		PerfectClear_Spain,
		PerfectClear_France,
		PerfectClear_England,
		ShowVideoAD_2,
		ShowVideoAD_3,
		ShowVideoAD_5,
		RemoveRockBrick_1000,
		RemoveKey_500,
		RankingUP_100,
		RemoveShutter_100,
		RemoveBlueTile_100,
		RemoveBlueTile_1000,
		RemoveBlueTile_8000,
		RemoveBlueTile_10000,
		RemoveFallRockBlock_100,
		RemoveFallRockBlock_300,
		RemoveFallRockBlock_1000,
		RemoveEnergyBlock_10,
		RemoveEnergyBlock_50,
		RemoveEnergyBlock_200,
		RemoveBomb_1000,
		OpenLockStage_2,
		OpenLockStage_5,
		OpenLockStage_10,
		RemoveGlassBlock_500,
		Onetime_10Piece,
		Onetime_20Piece,
		Onetime_30Piece,
		Onetime_40Piece,
		RemoveRockBlock_1000,
		CollectDollar_1000,
		CollectPound_1000,
		CollectYen_1000,
		CollectWon_1000,
		SendHeart_10,
		SendHeart_100,
		SendHeart_500,
	}

	/// <summary>
	/// Flags of AccountManager.GetEventScratchDirection: the side of the event stage's area that the
	/// shown area lies on. StageMoveMenu reads them as ScratchDirection (the arrow pointing to it).
	/// </summary>
	public enum eEventScratch
	{
		RIGHT = 1,
		LEFT = 2,
		SELF = 4,
	}

	public enum ScratchDirection
	{
		None = 0,
		Left = 1,
		Right = 2,
	}

	// ObjectManager.GetPassableType: 1 = passable as the start tile, 2 = as the end tile, 3 = both.
	public enum ConnectPassable
	{
		TO = 1,
		FROM = 2,
		BOTH = 3,
	}

	public enum Index
	{
		ZERO,
	}

	public static class LayerName
	{
		public const string Default = "Default";
	}
}
