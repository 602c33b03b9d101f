/*
 * Drives one board piece: a coin that can be promoted to bill, wad of bills, four-way bills or a
 * great-men figure, each with its own image, arrows, score and destruction effects. Activate works
 * out the upgrade tier and direction from the encoded type and hooks the piece to the shared
 * collider toggle. SetDamage then either destroys the piece at once or queues a bullet or
 * great-men event through EventManager. Clear undoes the activation state so the object can be
 * activated again. UpdateShape rebuilds the image and arrows whenever the upgrade, colour or
 * direction changes, including any extra directions added in bill mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class Piece : BaseObject {
	#region CONSTANTS
	public const float COLLIDER_DEFAULT_RADIUS = 45f;
	#endregion
	
	#region INSPECTOR REFERENCE
	[SerializeField] float scaleDownTime = 0.4f;
	[SerializeField] UISprite sprArrow0 = null;
	[SerializeField] UISprite sprArrow1 = null;
	#endregion

	/// <summary>
	/// Static total shared by every piece; UpdateScore adds the score of the current upgrade tier
	/// to it.
	/// </summary>
	[HideInInspector] public static XORValue GainedMoney = XORValue.Encrypt();

	/// <summary>
	/// Static multiplier shared by every piece; Activate applies it to the default radius, so a
	/// rate of 1.2 gives a radius of 45 * 1.2 = 54.
	/// </summary>
	public static float ColliderRadiusRate = 1f;

	private const float ARROW_DISTANCE = 30f;
	private const int MAX_ADDITIONAL_DIR = 3;
	private const int DEFAULT_PARTICLE_COUNT = 4;

	private GameObject mObjArrow0 = null;
	private GameObject mObjArrow1 = null;
	private TweenAlpha mAlphaProcess0 = null;
	private TweenAlpha mAlphaProcess1 = null;
	private Collider mCollision = null;
	private int mParticleCount = 0;
	private List<AdditionalDir> listAdditionalData = new List<AdditionalDir>();
	private bool mIsPrefixed = false;
	private Defines.CoinUpgrade mPieceUpgrade;
	public Defines.CoinUpgrade Upgrade { get { return mPieceUpgrade; } }
	public bool IsAllColorMode { get; private set; }
	/// <summary>
	/// Only Bill and WadsofBill can take extra directions. Bill allows up to 3 and WadsofBill up to
	/// 2; for example, WadsofBill with 2 entries returns false. Every other tier returns false.
	/// </summary>
	public bool IsEnableAddDir {
		get {
			bool enable = false;
			switch (mPieceUpgrade) {
			case Defines.CoinUpgrade.Bill:
				if (listAdditionalData.Count < MAX_ADDITIONAL_DIR) {
					enable = true;
				}
				break;
			case Defines.CoinUpgrade.WadsofBill:
				if (listAdditionalData.Count < MAX_ADDITIONAL_DIR - 1) {
					enable = true;
				}
				break;
			}
			return enable;
		}
	}

	#region MONO FUNCTION
	protected override void Awake() {
		base.Awake();

		// Kept so OnActiveCollider can switch the collider, and so Activate can set its radius.
		mCollision = gameObject.collider;
		if (sprArrow0 != null) {
			mObjArrow0 = sprArrow0.gameObject;
		}
		if (sprArrow1 != null) {
			mObjArrow1 = sprArrow1.gameObject;
		}
	}
	#endregion

	/// <summary>
	/// Subscribes to the static collider event here; Clear unsubscribes, so each Activate must be
	/// paired with a Clear.
	/// </summary>
	public override void Activate(int type, Defines.ObjectInfo coin_info, Tile tile, float diff_height) {
		InGameInput.onActiveCollider += OnActiveCollider;

		var piece_type = GetPieceTypeMode(type);
		mPieceUpgrade = GetUpgradeType(piece_type);
		// Marks a piece whose raw type differs from its resolved piece type and that starts above
		// Coin; IsShufflable then excludes it.
		if (type != (int)piece_type && mPieceUpgrade > Defines.CoinUpgrade.Coin) {
			mIsPrefixed = true;
		}
		coin_info.upgrade_dir = GetDirection(type);

		// The particle count is reset before base activation, so a count set by SetParticleCount
		// does not carry over from a previous use.
		mParticleCount = 0;
		base.Activate(type, coin_info, tile, diff_height);

		switch (mPieceUpgrade) {
		case Defines.CoinUpgrade.Bill:
		case Defines.CoinUpgrade.WadsofBill:
		case Defines.CoinUpgrade.GreatMen:
		case Defines.CoinUpgrade.Bills4Way:
			ActivateShowEffAni();
			break;
		}
		
		OnActiveCollider(true);
		// The collider must be a SphereCollider for the radius to be set here.
		SphereCollider collider = mCollision as SphereCollider;
		collider.radius = COLLIDER_DEFAULT_RADIUS * ColliderRadiusRate;
	}
	void UpdateScore() {
		// The score comes from the current mPieceUpgrade, so SetUpgrade calls this before changing
		// the tier and credits the old tier's score.
		PieceUpgradeData data = InfoManager.Instance.GetUpgradeData((int)mPieceUpgrade);
		if (data != null) {
			GainedMoney.Value = GainedMoney.Value + data.score;
		}
	}
	protected override bool SetDamage(Defines.PieceType force_type, int sync) {
		// A damage pass whose sync is not newer than the last one applied is ignored, so one pass
		// cannot damage the piece twice.
		if (mActivatedSync >= sync) {
			return false;
		}

		mWillDestory = true;
		SetActivatedSync(sync);

		EffectManager.Instance.AddEffect(Defines.EffectType.RadialStar, trans.localPosition);
		UpdateScore();

		if (mPieceUpgrade == Defines.CoinUpgrade.Coin) {
			AudioResources.Instance.Play(Defines.SEType.Coin_Get);
			DestroyObject();
		} else if (mPieceUpgrade == Defines.CoinUpgrade.GreatMen) {
			if (force_type == Defines.PieceType.EVOLVING_PERSON_MODE) {
				DestroyObject();
			} else {
				bool add_event = EventManager.Instance.AddGreateMenEvent(this, mInfos.type);
				if (!add_event) {
					mWillDestory = false;
				}
			}
		} else {
			// Bill, wad and four-way pieces are not removed here; they hand off to a bullet event.
			EventManager.Instance.AddBulletEvent(this, mInfos);
		}

		// The tile is damaged on every accepted path, including the great-men path where the piece
		// survives.
		CurrTile.SetDamage();
		return true;
	}
	public override void DestroyObject() {
		// Returns when an IvkDestroy call is already scheduled, so effects and goal progress are
		// not emitted a second time.
		if (IsInvoking("IvkDestroy")) {
			return;
		}

		// Particles and goal progress are only reported once SetDamage has recorded a sync.
		if (mActivatedSync >= 0) {
			switch (mPieceUpgrade) {
			case Defines.CoinUpgrade.Coin:
				// The effect id is the tier's base effect offset by the colour index. The particle
				// count falls back to DEFAULT_PARTICLE_COUNT when none was set; otherwise it
				// scales by tier. For a count of 3, Bill gives 3, WadsofBill 6, and Bills4Way or
				// GreatMen 12.
				int eff_type0 = (int)Defines.EffectType.CoinDead + (int)mInfos.type;
				int particle_cnt0 = mParticleCount == 0 ? DEFAULT_PARTICLE_COUNT : mParticleCount;
				EffectManager.Instance.AddParticle((Defines.EffectType)eff_type0, particle_cnt0, CurrTile.Position);
				break;
			case Defines.CoinUpgrade.Bill:
				int eff_type1 = (int)Defines.EffectType.BillDead + (int)mInfos.type;
				int particle_cnt1 = mParticleCount == 0 ? DEFAULT_PARTICLE_COUNT : mParticleCount;
				EffectManager.Instance.AddParticle((Defines.EffectType)eff_type1, particle_cnt1, CurrTile.Position);
				break;
			case Defines.CoinUpgrade.WadsofBill:
				int eff_type2 = (int)Defines.EffectType.BillDead + (int)mInfos.type;
				int particle_cnt2 = mParticleCount == 0 ? DEFAULT_PARTICLE_COUNT : mParticleCount * 2;
				EffectManager.Instance.AddParticle((Defines.EffectType)eff_type2, particle_cnt2, CurrTile.Position);
				break;
			case Defines.CoinUpgrade.Bills4Way:
				int eff_type3 = (int)Defines.EffectType.BillDead + (int)mInfos.type;
				int particle_cnt3 = mParticleCount == 0 ? DEFAULT_PARTICLE_COUNT : mParticleCount * DEFAULT_PARTICLE_COUNT;
				EffectManager.Instance.AddParticle((Defines.EffectType)eff_type3, particle_cnt3, CurrTile.Position);
				break;
			case Defines.CoinUpgrade.GreatMen:
				int eff_type4 = (int)Defines.EffectType.BillDead + (int)mInfos.type;
				int particle_cnt4 = mParticleCount == 0 ? DEFAULT_PARTICLE_COUNT : mParticleCount * DEFAULT_PARTICLE_COUNT;
				EffectManager.Instance.AddParticle((Defines.EffectType)eff_type4, particle_cnt4, CurrTile.Position);
				break;
			}

			StageGoalManager.Instance.CompleteData(mPieceType, mInfos.type, IsAllColorMode);
		}

		base.DestroyObject();
	}
	/// <summary>
	/// Returns the length of the animation it started, or 0 when none played, so the caller knows
	/// how long the action takes.
	/// </summary>
	public override float PlayEventAction(ActionType event_type) {
		float ani_length = 0f;

		switch (event_type) {
		case ActionType.Bullet:
			if (animationObj != null) {
				ActiveAnimation.Play(animationObj, "BulletEvent", AnimationOrTween.Direction.Forward);
				ani_length = animationObj["BulletEvent"].length;
			}
			break;
		case ActionType.GreatMen:
			// Marks the piece activated before UpdateShape so GetImageName picks the activated
			// great-men image; the piece is also raised to the upper depth band.
			mIsActivated = true;
			UpdateShape();
			UpdateSprDepth(true);

			switch (mPieceUpgrade) {
			case Defines.CoinUpgrade.GreatMen:
				if (animationObj != null) {
					ActiveAnimation.Play(animationObj, "PersonBurst", AnimationOrTween.Direction.Forward);
					ani_length = animationObj["PersonBurst"].length;
				}
				ActivateShowEffAni(null, true);

				EffectManager.Instance.AddEffect(Defines.EffectType.Person, CurrTile.Position);
				EffectManager.Instance.AddPieceFxEffect(this);
				break;
			case Defines.CoinUpgrade.Coin:
				EffectManager.Instance.AddPieceFxEffect(this);
				break;
			default:
				if (animationObj != null) {
					ActiveAnimation.Play(animationObj, "PersonBurst", AnimationOrTween.Direction.Forward);
					ani_length = animationObj["PersonBurst"].length;
				}
				EffectManager.Instance.AddPieceFxEffect(this);
				break;
			}
			break;
		case ActionType.RemoveTile:
			ani_length = PlayDropEvent();
			break;
		}

		return ani_length;
	}
	/// <summary>
	/// Flash takes the first depth and the shape the next. Four slots are skipped, then the arrows
	/// follow. For example, from start D: flash D, shape D+1, arrow0 D+5, arrow1 D+6. Extra
	/// directions share the shape depth and put their arrows at D+7.
	/// </summary>
	protected virtual void UpdateSprDepth(bool set_upper) {
		int depth = set_upper ? BaseObject.PIECE_UPPER_DEPTH_START : BaseObject.PIECE_DEFAULT_DEPTH_START;
		if (sprFlash != null) {
			sprFlash.depth = depth++;
		}
		
		int depth0 = depth;
		sprShape.depth = depth0;
		depth += 4;
		if (sprArrow0 != null) {
			sprArrow0.depth = depth++;
		}
		if (sprArrow1 != null) {
			sprArrow1.depth = depth++;
		}
		
		for (int i = 0, cnt = listAdditionalData.Count; i < cnt; i++) {
			listAdditionalData[i].mShape.depth = depth0;
			listAdditionalData[i].mArrow.depth = depth;
		}
	}
	public override void Clear() {
		base.Clear();
		if (mObjArrow0 != null) {
			if (mAlphaProcess0 != null) {
				// Moves the fade tween to its end value before removing it, then hides the arrow.
				mAlphaProcess0.Sample(1f, true);
				Object.DestroyImmediate(mAlphaProcess0);
				mAlphaProcess0 = null;
			}
			mObjArrow0.SetActive(false);
		}
		if (mObjArrow1 != null) {
			if (mAlphaProcess1 != null) {
				mAlphaProcess1.Sample(1f, true);
				Object.DestroyImmediate(mAlphaProcess1);
				mAlphaProcess1 = null;
			}
			mObjArrow1.SetActive(false);
		}
		// The extra-direction widgets are destroyed rather than hidden, because SetAdditionalDir
		// creates new ones each time.
		if (listAdditionalData.Count > 0) {
			for (int i = 0, cnt = listAdditionalData.Count; i < cnt; i++) {
				listAdditionalData[i].Clear();
			}
			listAdditionalData.Clear();
		}
		UpdateSprDepth(false);
		
		InGameInput.onActiveCollider -= OnActiveCollider;
		mIsPrefixed = false;
		trans.localScale = Vector3.one;
		// Resets rotation-independent state such as scale and all-colour mode so the next Activate
		// starts from defaults.
		ClearAllColorMode();
	}
	public override void SetSelected(bool activated) {
		if (animationObj == null) {
			return;
		}

		if (activated) {
			// Stops any running scale tween before playing the selection animation. Deselecting
			// tweens the scale back to one instead.
			iTween.Stop(obj);
			ActiveAnimation.Play(animationObj, "Selected", AnimationOrTween.Direction.Forward);
		} else {
			animationObj.Stop();
			iTween.ScaleTo(obj, Vector3.one, scaleDownTime);
		}
	}
	public override void Fade(float target_alpha, float time) {
		base.Fade(target_alpha, time);
		
		if (sprArrow0 != null) {
			// The tween handles are stored so Clear can finish and remove them.
			mAlphaProcess0 = TweenAlpha.Begin(sprArrow0.gameObject, time, target_alpha);
		}
		if (sprArrow1 != null) {
			mAlphaProcess1 = TweenAlpha.Begin(sprArrow1.gameObject, time, target_alpha);
		}
	}
	protected override void UpdateShape() {
		sprShape.spriteName = GetImageName(mPieceUpgrade, mInfos.type, mInfos.upgrade_dir, mIsActivated, IsAllColorMode);
		sprShape.MakePixelPerfect();

		// These tiers have no direction, so the image rotation is reset and both arrows are
		// hidden. In this branch mObjArrow0 and mObjArrow1 must be set.
		if (mPieceUpgrade == Defines.CoinUpgrade.GreatMen || mPieceUpgrade == Defines.CoinUpgrade.Coin ||
			mPieceUpgrade == Defines.CoinUpgrade.Bills4Way) {
			mTransImg.localRotation = Quaternion.identity;
			mObjArrow0.SetActive(false);
			mObjArrow1.SetActive(false);
		} else {
			// bill, wad of bill is available
			SetPieceArrowSprites(sprArrow0, sprArrow1, mTransImg, mInfos.upgrade_dir, mPieceUpgrade);
		}
		
		for (int i = 0, cnt = listAdditionalData.Count; i < cnt; i++) {
			listAdditionalData[i].UpdateShape(mInfos.type, IsAllColorMode);
		}
	}
	
	/// <summary>
	/// Does nothing once IsEnableAddDir is false. Each new entry gets depth one higher than the
	/// previous one, above the main shape, and borrows the first arrow's atlas and depth.
	/// </summary>
	public void SetAdditionalDir(Defines.Direction dir) { // Only Bill Mode
		if (!IsEnableAddDir) {
			return;
		}
		
		AdditionalDir add_dir_data = new AdditionalDir();
		add_dir_data.mDir = dir;
		add_dir_data.Create(sprShape.transform.parent.gameObject);
		add_dir_data.mShape.atlas = sprShape.atlas;
		add_dir_data.mShape.depth = sprShape.depth + listAdditionalData.Count;
		add_dir_data.mArrow.atlas = sprArrow0.atlas;
		add_dir_data.mArrow.depth = sprArrow0.depth;
		add_dir_data.UpdateShape(mInfos.type, IsAllColorMode);

		listAdditionalData.Add(add_dir_data);
	}
	/// <summary>
	/// Slots beyond the number of stored extra directions are returned as Direction.MAX.
	/// </summary>
	public void GetAdditionalDir(out Defines.Direction dir0, out Defines.Direction dir1, out Defines.Direction dir2) { // Only Bill Mode
		dir0 = Defines.Direction.MAX;
		dir1 = Defines.Direction.MAX;
		dir2 = Defines.Direction.MAX;

		int dir_cnt = listAdditionalData.Count;
		if (dir_cnt > 0) {
			dir0 = listAdditionalData[0].mDir;
		}
		if (dir_cnt > 1) {
			dir1 = listAdditionalData[1].mDir;
		}
		if (dir_cnt > 2) {
			dir2 = listAdditionalData[2].mDir;
		}
	}
	public void SetUpgrade(Defines.PieceType piece_type, Defines.Direction dir, bool play_ani) {
		// Setting the current type again does nothing: no score, sound or achievement is added.
		if (mPieceType == piece_type) {
			return;
		}

		UpdateScore();
		mPieceType = piece_type;
		mPieceUpgrade = GetUpgradeType(piece_type);

		// Direction.MAX asks for a random direction in the range 0 to MAX-1.
		if (dir == Defines.Direction.MAX) {
			mInfos.upgrade_dir = (Defines.Direction)Random.Range(0, (int)Defines.Direction.MAX);
		} else {
			mInfos.upgrade_dir = dir;
		}

		switch (mPieceUpgrade) {
		case Defines.CoinUpgrade.Bill:
		case Defines.CoinUpgrade.WadsofBill:
		case Defines.CoinUpgrade.Bills4Way:
			AudioResources.Instance.Play(Defines.SEType.Piece_Bill_Create);
			break;
		case Defines.CoinUpgrade.GreatMen:
			AudioResources.Instance.Play(Defines.SEType.Piece_Person_Create);
			break;
		}
		SetAchievementEvent(0);

		ActivateShowEffAni(play_ani ? "Show" : null);
		UpdateShape();
	}
	public void ClearAllColorMode() {
		IsAllColorMode = false;
	}
	
	/// <summary>
	/// ALL turns on all-colour mode and keeps the stored colour. A specific colour is stored even
	/// while all-colour mode is on, but the shape is not redrawn, because the all-colour image
	/// ignores the stored colour.
	/// </summary>
	public void ChangeColor(Defines.ColorType type) {
		if (type == Defines.ColorType.ALL) {
			if (IsAllColorMode) {
				return;
			}
			IsAllColorMode = true;
		} else {
			if (mInfos.type == type) {
				return;
			}
			mInfos.type = type;
			if (IsAllColorMode) {
				return;
			}
		}
		
		UpdateShape();
	}
	/// <summary>
	/// Redraws only when the direction actually changes.
	/// </summary>
	public void ChangeDir(Defines.Direction dir) {
		if (mInfos.upgrade_dir == dir) {
			return;
		}
		
		mInfos.upgrade_dir = dir;
		UpdateShape();
	}
	public void SetParticleCount(int index) {
		mParticleCount = index;
	}
	#region EVENT CALLBACK
	void OnActiveCollider(bool active) {
		mCollision.enabled = active;
	}
	#endregion
	#region INTERFACE FUNCTION
	public override bool IsTouchable() {
		return true;
	}
	public override bool IsBreakable() {
		return false;
	}
	/// <summary>
	/// Pieces marked prefixed in Activate stay in place when the board is shuffled.
	/// </summary>
	public override bool IsShufflable() {
		return !mIsPrefixed;
	}
	#endregion

	/// <summary>
	/// Piece types not listed map to CoinUpgrade.None.
	/// </summary>
	public static Defines.CoinUpgrade GetUpgradeType(Defines.PieceType type) {
		Defines.CoinUpgrade upgrade_type = Defines.CoinUpgrade.None;
		switch (type) {
		case Defines.PieceType.NORMAL_MODE:
			upgrade_type = Defines.CoinUpgrade.Coin;
			break;
		case Defines.PieceType.EVOLVING_MODE:
			upgrade_type = Defines.CoinUpgrade.Bill;
			break;
		case Defines.PieceType.EVOLVING_MODE2:
			upgrade_type = Defines.CoinUpgrade.WadsofBill;
			break;
		case Defines.PieceType.EVOLVING_PERSON_MODE:
			upgrade_type = Defines.CoinUpgrade.GreatMen;
			break;
		case Defines.PieceType.EVOLVING_MODE3:
			upgrade_type = Defines.CoinUpgrade.Bills4Way;
			break;
		}

		return upgrade_type;
	}
	public static string GetImageName(Defines.CoinUpgrade upgrade, Defines.ColorType color, Defines.Direction dir, bool is_activated, bool is_all_mode) {
		// In all-colour mode the ALL configuration is used whatever the colour. A missing
		// configuration yields an empty sprite name.
		PieceData config = InfoManager.Instance.GetPieceData(is_all_mode ? (int)Defines.ColorType.ALL : (int)color);
		if (config == null) {
			return string.Empty;
		}
		
		if (upgrade == Defines.CoinUpgrade.Coin) {
			return config.default_img;
		} 
		
		if (upgrade == Defines.CoinUpgrade.GreatMen) {
			return is_activated ? config.great_img_activated : config.great_img_default;
		}
		if (upgrade == Defines.CoinUpgrade.Bills4Way) {
			return config.bill_4way_img;
		}

		// bill, wad of bill - can set directive
		string ret = string.Empty;
		// Bill and wad pieces use the straight image for North or South and the diagonal image for
		// the four diagonals; any other direction leaves the name empty.
		switch (dir) {
		case Defines.Direction.North:
		case Defines.Direction.South:
			ret = (upgrade == Defines.CoinUpgrade.Bill) ? config.bill_img : config.bill_wad_img;
			break;
		case Defines.Direction.NorthEast:
		case Defines.Direction.SouthEast:
		case Defines.Direction.SouthWest:
		case Defines.Direction.NorthWest:
			ret = (upgrade == Defines.CoinUpgrade.Bill) ? config.bill_img_diagonal : config.bill_wad_img_diagonal;
			break;
		}

		return ret;
	}
	/// <summary>
	/// Each direction sets a base angle; 90 degrees is then added and the result converted to
	/// radians to place arrow0 ARROW_DISTANCE from the centre. North gives 90 degrees, so the arrow
	/// sits at (0, 30). NorthEast gives -60 + 90 = 30 degrees, so it sits at about (25.98, 15).
	/// arrow1 shows the opposite arrow at the mirrored position, and is hidden for Bill. sprArrow0
	/// must not be null.
	/// </summary>
	public static void SetPieceArrowSprites(UISprite sprArrow0, UISprite sprArrow1, Transform trans_img, Defines.Direction dir, Defines.CoinUpgrade upgrade) {
		float ang_to_set = 0;
		switch (dir) {
		case Defines.Direction.North:
			sprArrow0.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.North];
			if (sprArrow1 != null) {
				sprArrow1.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.South];
			}
			trans_img.localRotation = Quaternion.identity;
			break;
		case Defines.Direction.NorthEast:
			ang_to_set = -60f;
			sprArrow0.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.NorthEast];
			if (sprArrow1 != null) {
				sprArrow1.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.SouthWest];
			}
			trans_img.localRotation = Quaternion.identity;
			break;
		case Defines.Direction.SouthEast:
			ang_to_set = -120f;
			sprArrow0.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.SouthEast];
			if (sprArrow1 != null) {
				sprArrow1.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.NorthWest];
			}
			// SouthEast and NorthWest also rotate the image by -60 degrees; the other directions
			// reset it.
			trans_img.localRotation = Quaternion.Euler(0, 0, -60);
			break;
		case Defines.Direction.South:
			ang_to_set = 180f;
			sprArrow0.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.South];
			if (sprArrow1 != null) {
				sprArrow1.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.North];
			}
			trans_img.localRotation = Quaternion.identity;
			break;
		case Defines.Direction.SouthWest:
			ang_to_set = 120f;
			sprArrow0.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.SouthWest];
			if (sprArrow1 != null) {
				sprArrow1.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.NorthEast];
			}
			trans_img.localRotation = Quaternion.identity;
			break;
		case Defines.Direction.NorthWest:
			ang_to_set = 60f;
			sprArrow0.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.NorthWest];
			if (sprArrow1 != null) {
				sprArrow1.spriteName = GameData.DirArrowSprite[(int)Defines.Direction.SouthEast];
			}
			trans_img.localRotation = Quaternion.Euler(0, 0, -60);
			break;
		}
		ang_to_set += 90f;
		ang_to_set *= Mathf.Deg2Rad;

		var obj_arrow0 = sprArrow0.gameObject;
		obj_arrow0.SetActive(true);
		obj_arrow0.transform.localPosition = new Vector3(ARROW_DISTANCE * Mathf.Cos(ang_to_set), ARROW_DISTANCE * Mathf.Sin(ang_to_set), 0);
		sprArrow0.MakePixelPerfect();

		if (sprArrow1 != null) {
			if (upgrade == Defines.CoinUpgrade.Bill) {
				sprArrow1.gameObject.SetActive(false);
			} else {
				var obj_arrow1 = sprArrow1.gameObject;
				obj_arrow1.SetActive(true);
				obj_arrow1.transform.localPosition = -obj_arrow0.transform.localPosition;
				sprArrow1.MakePixelPerfect();
			}
		}
	}

	void SetAchievementEvent(int type) {
		var game_state = StageManager.Instance.GetCurrentState();
		// Nothing is recorded once the stage has reached BonusReady or a later step.
		if (game_state >= StageManager.PlayStep.BonusReady) {
			return;
		}

		switch (type) {
		case 0:
			if (AccountManager.Instance.SelectedStage.stage_id == 7 && PlayerPrefs.GetInt("Tutorial7", 0) < 100) {
				PlayerPrefs.SetInt("Tutorial7", 1);
			}
			
			// For each tier, the point goes to the first achievement not yet complete, and the
			// next tier's achievement is passed along where one exists.
			if (mPieceUpgrade == Defines.CoinUpgrade.Bill) {
				if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill1P_50)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 1, Defines.AchieveType.MakeBill1P_200);
				} else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill1P_200)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_200, 1);
				}
			} else if (mPieceUpgrade == Defines.CoinUpgrade.WadsofBill) {
				if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill2P_100)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill2P_100, 1, Defines.AchieveType.MakeBill2P_300);
				} else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill2P_300)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill2P_300, 1, Defines.AchieveType.MakeBill2P_1000);
				} else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill2P_1000)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill2P_1000, 1);
				}
			} else if (mPieceUpgrade == Defines.CoinUpgrade.GreatMen) {
				if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeHero_50)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeHero_50, 1, Defines.AchieveType.MakeHero_100);
				} else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeHero_100)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeHero_100, 1, Defines.AchieveType.MakeHero_500);
				} else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.MakeHero_500)) {
					CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeHero_500, 1);
				}
			}
			break;
		}
	}

	/// <summary>
	/// One extra bill shape and arrow pair created under the main shape's parent. It is always
	/// drawn as a Bill, so it has no second arrow.
	/// </summary>
	class AdditionalDir {
		public Defines.Direction mDir = Defines.Direction.MAX;
		public UISprite mShape = null;
		public UISprite mArrow = null;
		private Transform trans;
		
		public void Create(GameObject parent) {
			mShape = NGUITools.AddWidget<UISprite>(parent);
			mArrow = NGUITools.AddWidget<UISprite>(parent);
			trans = mShape.transform;
		}
		public void UpdateShape(Defines.ColorType type, bool is_all_color_mode) {
			mShape.spriteName = GetImageName(Defines.CoinUpgrade.Bill, type, mDir, false, is_all_color_mode);
			mShape.MakePixelPerfect();
			SetPieceArrowSprites(mArrow, null, trans, mDir, Defines.CoinUpgrade.Bill);
		}
		public void Clear() {
			if (mShape != null) {
				// Each widget is detached from its parent before it is destroyed.
				mShape.transform.parent = null;
				Object.DestroyImmediate(mShape.gameObject);
			}
			if (mArrow != null) {
				mArrow.transform.parent = null;
				Object.DestroyImmediate(mArrow.gameObject);
			}
		}
	}
}
