/*
 * Turns a piece into a bomb that counts down one step on each turn end and explodes when the count
 * reaches zero. The count is read from the activation type, extended by the turn-expand event and
 * shown through countDisplay. Damage hands the bomb to EventManager instead of scoring it, and its
 * destruction plays smoke and explosion effects on its tile and its activated neighbours.
 */
using UnityEngine;

public class PieceBomb : Piece {
	#region CONSTANTS
	const string TIME_UPDATE_ANI = "Selected";
	const string CAUTION_ANI = "ScaleLoop";
	#endregion

	#region INSPECTOR REFERENCE
	[SerializeField] CountDisplay countDisplay = null;
	#endregion

	int mLimitTime = 0;

	#region INTERFACE FUNCTION
	public override bool IsShufflable() {
		return false;
	}
	#endregion

	public override void Activate(int type, Defines.ObjectInfo coin_info, Tile tile, float diff_height) {
		// The countdown is the type modulo 100; for example, a type of 305 gives 5 turns.
		mLimitTime = type % 100;
		
		base.Activate(type, coin_info, tile, diff_height);
		StageManager.onTurnEnd += OnTimeUpdate;
		StageManager.onTurnExpand += OnTimeExpand;
		ActivateShowEffAni();
	}
	protected override bool SetDamage(Defines.PieceType force_type, int sync) {
		if (mActivatedSync >= sync) {
			return false;
		}

		mWillDestory = true;
		SetActivatedSync(sync);

		// The flag tells the bomb event whether the countdown had already run out when the bomb
		// was damaged.
		EventManager.Instance.AddBombEvent(this, mLimitTime == 0);

		CurrTile.SetDamage();
		return true;
	}
	public override void Clear() {
		base.Clear();

		mLimitTime = 0;
		// Unsubscribes the handlers that Activate added, so a cleared bomb no longer counts down.
		StageManager.onTurnEnd -= OnTimeUpdate;
		StageManager.onTurnExpand -= OnTimeExpand;
	}
	public override void DestroyObject() {
		for (int i = 0; i < (int)Defines.Direction.MAX; i++) {
			Tile adj_tile = CurrTile.GetAdjacent((Defines.Direction)i);
			if (adj_tile == null || !adj_tile.IsActivated) {
				continue;
			}
			EffectManager.Instance.AddEffect(Defines.EffectType.BombSmoke, adj_tile.Position);
		}

		Vector3 curr_tile_pos = CurrTile.Position;
		EffectManager.Instance.AddEffect(Defines.EffectType.BombExplosion, curr_tile_pos);
		EffectManager.Instance.AddEffect(Defines.EffectType.BombSmoke, curr_tile_pos);
		AudioResources.Instance.Play(Defines.SEType.Piece_BombDead);
		CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveBomb_1000, 1);

		base.DestroyObject();
	}

	protected override void UpdateShape() {
		// The bomb image follows the same all-colour rule as other pieces: the ALL configuration
		// is used when all-colour mode is on.
		PieceData config = InfoManager.Instance.GetPieceData(IsAllColorMode ? (int)Defines.ColorType.ALL : (int)mInfos.type);
		sprShape.spriteName = config.bomb_img;
		sprShape.MakePixelPerfect();

		countDisplay.SetValue(mLimitTime);
	}
	protected override void UpdateSprDepth(bool set_upper) {
		base.UpdateSprDepth(set_upper);
		
		// Draws the count one level above the bomb shape.
		countDisplay.UpdateDepth(sprShape.depth + 1);
	}

	#region IVK FUNCTION
	void OnTimeExpand() {
		mLimitTime += InfoManager.Instance.GetConfigIntValue("CONTINUE_BOMB");
		
		animationObj.Play(TIME_UPDATE_ANI);
		countDisplay.SetValue(mLimitTime);
	}
	/// <summary>
	/// Counting down from 2: the next turn end leaves 1 and plays the caution loop. The one after
	/// that reaches 0, damages the surrounding tiles, destroys the bomb and sets the static
	/// explosion flag.
	/// </summary>
	void OnTimeUpdate() {
		mLimitTime--;
		if (mLimitTime == 0) {
			objectManager.GameOverBombDamageAround(CurrTile);
			DestroyObject();

			StageManager.IsBombExplosion = true;
		} else {
			if (mLimitTime > 1) {
				animationObj.Play(TIME_UPDATE_ANI);
			} else {
				animationObj.Play(CAUTION_ANI);
			}
			countDisplay.SetValue(mLimitTime);
		}
	}
	#endregion
}
