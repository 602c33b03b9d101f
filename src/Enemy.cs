/*
 * An obstacle whose settings come from EnemyData, looked up by its type code, with HP starting at
 * default_hp. A hit either destroys it outright through CheckDestroy or takes one HP, and
 * destruction plays per-type sound, particles and achievement points before the base deferred
 * free. Drop-style event actions play the base drop animation and then hide the sprite when it
 * ends.
 */
using UnityEngine;

public class Enemy : BaseObject {
	protected EnemyData mEnemyData;
	protected int mHP;

    public Enemy() {
    }

	#region properties
	public bool UseUpperLayer { get { return mEnemyData.is_upper_layer; } }
	#endregion

	protected override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// The data is loaded before base.Activate because base calls UpdateShape, which reads
	/// mEnemyData.
	/// </summary>
	public override void Activate(int type, Defines.ObjectInfo coin_info, Tile tile, float diff_height) {
		mEnemyData = InfoManager.Instance.GetEnemyData(type);
		mHP = mEnemyData.default_hp;

		base.Activate(type, coin_info, tile, diff_height);
	}

	public override void Clear() {
		base.Clear();

		mEnemyData = null;
		mHP = 0;

		// Cancelling this stops a pending hide from blanking the sprite of a reused object.
		CancelInvoke("IvkEventActionEnd");
	}

	public override bool IsDropable() {
		return mEnemyData.is_drop_enable;
	}

	public override bool IsPassable(Defines.DirFilter dir) {
		// pass_filter is a bitmask of open directions; any shared bit means passable.
		return (mEnemyData.pass_filter & (byte)dir) > 0;
	}

	/// <summary>
	/// Flow: a forced destroy ends it; otherwise, with HP left, DecreaseHP either absorbs the hit
	/// or reports zero and causes destruction. With default_hp 2, the first hit gives 2 to 1 and
	/// survives, and the second gives 1 to 0, which destroys it. A zero-HP enemy hit by a
	/// non-matching force type returns true but stays.
	/// </summary>
	protected override bool SetDamage(Defines.PieceType force_type, int sync) {
		if(mActivatedSync >= sync)
			return false;

		mIsActivated = true;
		SetActivatedSync(sync);
		mWillDestory = CheckDestroy(force_type);

		if(!mWillDestory && mEnemyData.default_hp > 0) {
			if(mHP > 0 && DecreaseHP())
				return true;
			mWillDestory = true;
		}

		if(mWillDestory)
			DestroyObject();

		return true;
	}

	/// <summary>
	/// Returns false on reaching zero and skips the shape and effect updates, since the caller then
	/// destroys the object.
	/// </summary>
	private bool DecreaseHP() {
		mHP--;

		if(mHP == 0)
			return false;

		// mIsActivated is already true here, so the damaged image is chosen.
		UpdateShape();

		if(animationObj != null)
			ActiveAnimation.Play(animationObj, "Shake", AnimationOrTween.Direction.Forward);

		switch(mPieceType) {
		case Defines.PieceType.ROCK_MODE:
		case Defines.PieceType.ROCK_DROP_MODE:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_RockDamage);

			break;
		case Defines.PieceType.ROCK_MODE2:
		case Defines.PieceType.ROCK_DROP_MODE2:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_RockDamage);

			EffectManager.Instance.AddParticle(Defines.EffectType.ParticleRock2, CurrTile.Position, 0);

			break;
		case Defines.PieceType.GLASS_MODE:
		case Defines.PieceType.GLASS_MODE2:
		case Defines.PieceType.GLASS_MODE3:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_GlassDamage);

			break;
		}

		return true;
	}

	/// <summary>
	/// A zero-HP enemy breaks on any plain (None) hit. Otherwise only one force type breaks each
	/// kind, whatever its HP: EVOLVING_MODE breaks rock, DYNAMITE_MODE breaks glass and brick, and
	/// KEY_ICON_MODE breaks a lock, which also sends a key achievement point. Other kinds return
	/// false.
	/// </summary>
	private bool CheckDestroy(Defines.PieceType force_type) {
		if(force_type == Defines.PieceType.None && mEnemyData.default_hp == 0)
			return true;

		bool isDestory = false;

		switch(mPieceType) {
		case Defines.PieceType.ROCK_MODE:
		case Defines.PieceType.ROCK_DROP_MODE:
		case Defines.PieceType.ROCK_MODE2:
		case Defines.PieceType.ROCK_DROP_MODE2:
			if(force_type == Defines.PieceType.EVOLVING_MODE)
				isDestory = true;

			break;
		case Defines.PieceType.GLASS_MODE:
		case Defines.PieceType.GLASS_MODE2:
		case Defines.PieceType.GLASS_MODE3:
			if(force_type == Defines.PieceType.DYNAMITE_MODE)
				isDestory = true;

			break;
		case Defines.PieceType.ROCK_BRICK_MODE:
			if(force_type == Defines.PieceType.DYNAMITE_MODE)
				isDestory = true;

			break;
		case Defines.PieceType.LOCK_MODE:
			if(force_type == Defines.PieceType.KEY_ICON_MODE) {
				// 업적
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveKey_500, 1, Defines.AchieveType.None);
				isDestory = true;
			}

			break;
		}

		return isDestory;
	}

	/// <summary>
	/// For falling rock, a point goes only to the first of the three tiers that is not complete,
	/// and nothing is sent once all three are.
	/// </summary>
	private void SetAchievementEvent() {
		// 업적
		if(mPieceType == Defines.PieceType.ROCK_DROP_MODE || mPieceType == Defines.PieceType.ROCK_DROP_MODE2) {
			if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveFallRockBlock_100))
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveFallRockBlock_100, 1, Defines.AchieveType.RemoveFallRockBlock_300);
			else if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveFallRockBlock_300))
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveFallRockBlock_300, 1, Defines.AchieveType.RemoveFallRockBlock_1000);
			else if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveFallRockBlock_1000))
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveFallRockBlock_1000, 1, Defines.AchieveType.None);
		} else if(mPieceType == Defines.PieceType.GLASS_MODE || mPieceType == Defines.PieceType.GLASS_MODE2 ||
				mPieceType == Defines.PieceType.GLASS_MODE3) {
			CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveGlassBlock_500, 1, Defines.AchieveType.None);
		} else if(mPieceType == Defines.PieceType.ROCK_MODE || mPieceType == Defines.PieceType.ROCK_MODE2) {
			CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveRockBlock_1000, 1, Defines.AchieveType.None);
		}
	}

	/// <summary>
	/// Effects and achievement points run before the base deferred free is scheduled. The listed
	/// types read CurrTile.Position, so they need a current tile.
	/// </summary>
	public override void DestroyObject() {
		// 업적
		SetAchievementEvent();

		switch(mPieceType) {
		case Defines.PieceType.ROCK_MODE:
		case Defines.PieceType.ROCK_DROP_MODE:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_RockDead);

			EffectManager.Instance.AddParticle(Defines.EffectType.ParticleRock1, CurrTile.Position, -1);

			break;
		case Defines.PieceType.ROCK_MODE2:
		case Defines.PieceType.ROCK_DROP_MODE2:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_RockDead);

			EffectManager.Instance.AddParticle(Defines.EffectType.ParticleRock2, CurrTile.Position, -1);

			break;
		case Defines.PieceType.GLASS_MODE:
			EffectManager.Instance.AddParticle(Defines.EffectType.ParticleGlass1, CurrTile.Position, -1);

			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_GlassDead);

			break;
		case Defines.PieceType.GLASS_MODE2:
			EffectManager.Instance.AddParticle(Defines.EffectType.ParticleGlass2, CurrTile.Position, -1);

			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_GlassDead);

			break;
		case Defines.PieceType.GLASS_MODE3:
			EffectManager.Instance.AddParticle(Defines.EffectType.ParticleGlass3, CurrTile.Position, -1);

			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_GlassDead);

			break;
		case Defines.PieceType.ROCK_BRICK_MODE:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_RockDead);

			EffectManager.Instance.AddParticle(Defines.EffectType.Brick, CurrTile.Position, -1);

			// 업적
			CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveRockBrick_1000, 1, Defines.AchieveType.None);

			break;
		}

		base.DestroyObject();
	}

	/// <summary>
	/// Inactive enemies use the default image. When activated, HP 1 prefers other_shape_img, then
	/// activated_shape_img, and any other HP uses activated_shape_img if it is set. An empty choice
	/// falls back to the default. Upper-layer enemies get depth 66 and the image moved one unit
	/// back; others get 61.
	/// </summary>
	protected override void UpdateShape() {
		string shapeTex = string.Empty;

		if(mIsActivated) {
			if(mHP == 1) {
				if(!string.IsNullOrEmpty(mEnemyData.other_shape_img))
					shapeTex = mEnemyData.other_shape_img;
				else
					shapeTex = mEnemyData.activated_shape_img;
			} else if(!string.IsNullOrEmpty(mEnemyData.activated_shape_img))
				shapeTex = mEnemyData.activated_shape_img;
		}

		sprShape.spriteName = !string.IsNullOrEmpty(shapeTex) ? shapeTex : mEnemyData.default_shape_img;
		sprShape.MakePixelPerfect();

		if(!mEnemyData.is_upper_layer) {
			sprShape.depth = 61;
			mTransImg.localPosition = Vector3.zero;
		} else {
			sprShape.depth = 66;
			mTransImg.localPosition = Vector3.back;
		}
	}

	public override bool IsTouchable() {
		return false;
	}

	public override bool IsBreakable() {
		bool isBreakable = true;

		switch(mPieceType) {
		case Defines.PieceType.SHUTTER_MODE:
			isBreakable = false;
			break;
		}

		return isBreakable;
	}

	/// <summary>
	/// Any pending hide is cancelled first, so a new action restarts the timing. Lock affects only
	/// LOCK_MODE, and unhandled actions return 0.
	/// </summary>
	public override float PlayEventAction(ActionType event_type) {
		float aniTime = 0.0f;

		CancelInvoke("IvkEventActionEnd");

		switch(event_type) {
		case ActionType.RemoveTile:
		case ActionType.Drop:
			aniTime = PlayDropEvent();
			break;
		case ActionType.Lock:
			switch(mPieceType) {
			case Defines.PieceType.LOCK_MODE:
				mIsActivated = true;

				// 파괴음
				AudioResources.Instance.Play(Defines.SEType.Piece_LockDead);

				UpdateShape();
				aniTime = PlayDropEvent();

				break;
			}

			break;
		case ActionType.ShutterDrop:
			// 파괴음
			AudioResources.Instance.Play(Defines.SEType.Piece_ShutterDead);

			EffectManager.Instance.AddEffect(Defines.EffectType.ShutterSmoke, CurrTile.Position);
			aniTime = PlayDropEvent();

			break;
		}

		return aniTime;
	}

	/// <summary>
	/// Hides the sprite when the drop clip ends; with no aniDrop the delay is 0 and it hides at
	/// once.
	/// </summary>
	protected override float PlayDropEvent() {
		float dropTime = base.PlayDropEvent();

		Invoke("IvkEventActionEnd", dropTime);

		return dropTime;
	}

	protected void IvkEventActionEnd() {
		sprShape.alpha = 0.0f;
	}
}
