/*
 * Base behaviour for objects that sit on board tiles. Activate decodes an integer type code into a
 * piece type, resets state, then either snaps the object onto a tile or drops it from a height.
 * Movement is a chain of iTween callbacks: fall to the tile, bounce up, settle, and then
 * OnMoveComplete commits the tile through the shared static objectManager and notifies it. Damage,
 * shape, passability and event actions are virtual hooks for subclasses. Clear returns an object
 * to a reusable state, and DestroyObject hands it back to objectManager on a deferred Invoke. A
 * non-null mMoveTargetTile means a move is in progress.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour {
	public enum ActionType {
		GreatMen,
		Lock,
		RemoveTile,
		Bullet,
		ShutterDrop,
		Drop
	}

	/// <summary>
	/// Width of each type-code band in GetPieceTypeMode, and also the depth offset that
	/// PlayDropEvent adds and Clear removes.
	/// </summary>
	protected const int PIECE_MODE_RANGE = 100;
	public const int PIECE_DEFAULT_DEPTH_START = 50;
	public const int PIECE_UPPER_DEPTH_START = 70;
	/// <summary>
	/// Within the 700 band, offsets 0 to 10 map to ENERGY_MODE and 11 to 99 map to
	/// ENERGY_MODE_MINUS.
	/// </summary>
	protected const int PIECE_DIRECTION_RANGE = 10;
	private const float MOVE_OUT_POSITION = -530.0f;

	/// <summary>
	/// Shared by all instances and dereferenced without a null check by moves, Clear, destruction
	/// and fades, so it must be set before any of them run.
	/// </summary>
	public static ObjectManager objectManager;

	[SerializeField]
	protected UISprite sprShape;
	[SerializeField]
	protected UISprite sprFlash;
	[SerializeField]
	protected Animation animationObj;
	[SerializeField]
	protected Animation aniShowEff;
	[SerializeField]
	protected Animation aniDrop;

	protected GameObject obj;
	protected Transform trans;
	protected Transform mTransImg;

	protected Defines.ObjectInfo mInfos;
	/// <summary>
	/// Set once damage decides on destruction; Damage rejects every later hit while it is true.
	/// </summary>
	protected bool mWillDestory = false;
	protected bool mIsActivated = false;
	/// <summary>
	/// Set to -1 by Clear; subclasses compare an incoming sync with it so that one sync value
	/// damages an object only once.
	/// </summary>
	protected int mActivatedSync = -1;

	protected Defines.PieceType mPieceType;
	protected Tile mCurrTile = null;
	protected Tile mMoveTargetTile = null;
	protected TweenAlpha alphaProcess = null;

    public BaseObject() {
    }

	#region properties
	public Tile CurrTile { get { return mCurrTile; } }
	/// <summary>
	/// Falls back to the move target so an object that is still dropping in reports its destination
	/// column; -1 when it has neither tile.
	/// </summary>
	public int TileIndexX {
		get {
			if(mCurrTile != null)
				return mCurrTile.IndexX;

			if(mMoveTargetTile != null)
				return mMoveTargetTile.IndexX;

			return -1;
		}
	}

	public bool IsFading { get { return alphaProcess != null; } }

	public Defines.PieceType PieceType { get { return mPieceType; } }
	public Defines.ColorType Type { get { return mInfos.type; } }
	public Defines.Direction Direction { get { return mInfos.upgrade_dir; } }

	public bool IsActivated { get { return mIsActivated; } }
	public bool IsWillDestroy { get { return mWillDestory; } }
	#endregion

	#region static functions
	/// <summary>
	/// Only the last two digits count: 1420 % 100 = 20 gives SouthEast, while any remainder other
	/// than 10 to 50 in steps of ten (e.g. 1415) gives North.
	/// </summary>
	public static Defines.Direction GetDirection(int type) {
		int typeMode = type % PIECE_MODE_RANGE;
		Defines.Direction dir;

		switch(typeMode) {
		case 10:
			dir = Defines.Direction.NorthEast;
			break;
		case 20:
			dir = Defines.Direction.SouthEast;
			break;
		case 30:
			dir = Defines.Direction.South;
			break;
		case 40:
			dir = Defines.Direction.SouthWest;
			break;
		case 50:
			dir = Defines.Direction.NorthWest;
			break;
		default:
			dir = Defines.Direction.North;
			break;
		}

		return dir;
	}

	public static bool IsGlassTypeMode(BaseObject obj) {
		Defines.PieceType type = obj.PieceType;

		if(type == Defines.PieceType.GLASS_MODE || type == Defines.PieceType.GLASS_MODE2 ||
				type == Defines.PieceType.GLASS_MODE3)
			return true;

		return false;
	}

	/// <summary>
	/// Each band is a base plus an offset of 0 to 99. For example, 715 gives offset 15 &gt; 10, so
	/// ENERGY_MODE_MINUS, and 1503 gives FENCE_MODE2. A code in no band is cast directly, so it
	/// must already be a PieceType value.
	/// </summary>
	public static Defines.PieceType GetPieceTypeMode(int type) {
		int checkMode = 0;

		checkMode = type - 800;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.DYNAMITE_MODE;

		checkMode = type - 700;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE) {
			if(checkMode <= PIECE_DIRECTION_RANGE)
				return Defines.PieceType.ENERGY_MODE;
			else
				return Defines.PieceType.ENERGY_MODE_MINUS;
		}

		checkMode = type - 1400;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.FENCE_MODE;

		checkMode = type - 1500;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.FENCE_MODE2;

		checkMode = type - 200;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.EVOLVING_MODE;

		checkMode = type - 300;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.EVOLVING_MODE2;

		checkMode = type - 400;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.EVOLVING_PERSON_MODE;

		checkMode = type - 600;
		if(checkMode >= 0 && checkMode < PIECE_MODE_RANGE)
			return Defines.PieceType.QUESTION_MODE;

		return (Defines.PieceType)type;
	}
	#endregion

	protected virtual void Awake() {
		obj = gameObject;
		trans = obj.transform;

		// sprShape must be assigned in the inspector; mTransImg is the transform that subclasses
		// offset and rotate.
		mTransImg = sprShape.gameObject.transform;
	}

	/// <summary>
	/// The piece type is decoded first so that UpdateShape, called from Initialize, sees it;
	/// positioning comes last.
	/// </summary>
	public virtual void Activate(int type, Defines.ObjectInfo coin_info, Tile tile, float diff_height) {
		mPieceType = GetPieceTypeMode(type);

		Initialize(coin_info);
		SetPos(tile, diff_height);
	}

	private void Initialize(Defines.ObjectInfo info) {
		mWillDestory = false;
		mIsActivated = false;
		mInfos = info;

		UpdateShape();
	}

	/// <summary>
	/// A pos_y within 0.001 of zero snaps at once: the tile becomes the target and UpdateMoveData
	/// commits it. Otherwise the object starts above the tile at pos_y with mCurrTile null, so
	/// MoveTo uses its fixed 0.25 s fall.
	/// </summary>
	public void SetPos(Tile tile, float pos_y) {
		if(Mathf.Abs(pos_y) <= 0.001f) {
			mMoveTargetTile = tile;
			UpdateMoveData();
		} else {
			mCurrTile = null;
			trans.localPosition = new Vector3(tile.Position.x, pos_y, tile.Position.z);
			trans.localScale = Vector3.one;

			MoveTo(tile);
		}
	}

	public bool Damage(Defines.PieceType force_type, int sync) {
		if(mWillDestory)
			return false;

		return SetDamage(force_type, sync);
	}

	/// <summary>
	/// Returns whether the hit counted; the base never counts one.
	/// </summary>
	protected virtual bool SetDamage(Defines.PieceType force_type, int sync) {
		return false;
	}

	public void SetActivatedSync(int sync) {
		mActivatedSync = sync;
	}

	/// <summary>
	/// Resets for reuse. The fade is sampled at full progress before it is destroyed, so the sprite
	/// is not left half-faded, and objectManager receives null tiles before both tile fields are
	/// cleared.
	/// </summary>
	public virtual void Clear() {
		if(alphaProcess != null) {
			alphaProcess.Sample(1.0f, true);
			DestroyImmediate(alphaProcess);
			alphaProcess = null;
		}

		iTween.Stop(obj);

		if(animationObj != null)
			animationObj.Rewind();

		mWillDestory = false;
		mIsActivated = false;
		sprShape.alpha = 1.0f;
		mActivatedSync = -1;
		mInfos.Clear();

		if(aniDrop != null) {
			Transform transAni = aniDrop.transform;

			transAni.localPosition = Vector3.zero;
			transAni.localRotation = Quaternion.identity;
		}

		// Undoes the +100 that PlayDropEvent adds, so a reused object draws at its normal depth.
		if(sprShape.depth >= PIECE_MODE_RANGE)
			sprShape.depth = sprShape.depth - PIECE_MODE_RANGE;

		CancelInvoke("IvkDestroy");
		CancelInvoke("IvkShowEffEnd");

		IvkShowEffEnd();
		objectManager.UpdateObjectPosition(this, null, null);

		mCurrTile = mMoveTargetTile = null;
	}

	/// <summary>
	/// The IsInvoking check means repeated calls schedule only one free; the zero delay moves
	/// FreeObject out of the current call stack.
	/// </summary>
	public virtual void DestroyObject() {
		if(IsInvoking("IvkDestroy"))
			return;

		Invoke("IvkDestroy", 0.0f);
	}

	private void IvkDestroy() {
		objectManager.FreeObject(this);
	}

	public virtual void SetSelected(bool activated) {
	}

	public virtual float PlayEventAction(ActionType event_type) {
		return 0.0f;
	}

	protected virtual void UpdateShape() {
	}

	public virtual bool IsDropable() {
		return true;
	}

	public virtual bool IsPassable(Defines.DirFilter dir) {
		return true;
	}

	public virtual bool IsTouchable() {
		return true;
	}

	public virtual bool IsBreakable() {
		return false;
	}

	#region move
	private static readonly Vector3 BOUNCE_DIFF = new Vector3(0.0f, 9.0f, 0.0f);

	/// <summary>
	/// Falls last 0.15 s per row, clamped to 0.2 to 0.6 s: 1 row gives 0.15, raised to 0.2; 3 rows
	/// give 0.45; 5 rows give 0.75, cut to 0.6. A drop-in with no current tile takes 0.25 s. The
	/// returned time covers only the fall, not the 0.2 s bounce.
	/// </summary>
	public float MoveTo(Tile targetTile) {
		mMoveTargetTile = targetTile;
		float moveTime = 0.0f;

		if(mCurrTile != null) {
			moveTime = 0.15f * (mMoveTargetTile.IndexY - mCurrTile.IndexY);
			moveTime = Mathf.Min(Mathf.Max(moveTime, 0.2f), 0.6f);
		} else
			moveTime = 0.25f;

		OnMoveStep1(moveTime);

		return moveTime;
	}

	/// <summary>
	/// Needs mCurrTile; it slides the object down to y = -530, and iTween then calls DestroyObject
	/// by name.
	/// </summary>
	public virtual float MoveOut() {
		float moveTime = 0.25f;
		Vector3 targetPos = mCurrTile.Position;
		targetPos.y = MOVE_OUT_POSITION;

		iTween.MoveTo(obj, iTween.Hash("position", targetPos, "islocal", true, "easeType", "easeInQuad",
				"time", moveTime, "oncomplete", "DestroyObject"));

		return moveTime;
	}

	/// <summary>
	/// The steps are chained through iTween oncomplete method names, so renaming any of these
	/// methods silently breaks the chain.
	/// </summary>
	private void OnMoveStep1(float time) {
		iTween.MoveTo(obj, iTween.Hash("position", mMoveTargetTile.Position, "islocal", true, "easeType", "easeInQuad",
				"time", time, "oncomplete", "OnMoveStep2"));
	}

	private void OnMoveStep2() {
		Vector3 targetPos = mMoveTargetTile.Position + BOUNCE_DIFF;

		iTween.MoveTo(obj, iTween.Hash("position", targetPos, "islocal", true, "easeType", "easeOutCubic",
				"time", 0.1f, "oncomplete", "OnMoveStep3"));
	}

	private void OnMoveStep3() {
		iTween.MoveTo(obj, iTween.Hash("position", mMoveTargetTile.Position, "islocal", true, "easeType", "easeInCubic",
				"time", 0.1f, "oncomplete", "OnMoveComplete"));
	}
	#endregion

	#region fade
	/// <summary>
	/// alphaProcess stays non-null, so IsFading is true, until OnFadeComplete clears it and
	/// notifies the manager.
	/// </summary>
	public virtual void Fade(float target_alpha, float time) {
		alphaProcess = TweenAlpha.Begin(sprShape.gameObject, time, target_alpha);
		alphaProcess.onFinished += OnFadeComplete;
	}
	#endregion

	/// <summary>
	/// The tile is committed before the MoveCompleted hook, so subclasses see CurrTile as the new
	/// tile.
	/// </summary>
	private void OnMoveComplete() {
		UpdateMoveData();
		MoveCompleted();

		objectManager.OnCheckMoveEnd(this);
	}

	/// <summary>
	/// Gives the manager both the old and the new tile before overwriting them; mMoveTargetTile
	/// must be non-null here.
	/// </summary>
	private void UpdateMoveData() {
		objectManager.UpdateObjectPosition(this, mCurrTile, mMoveTargetTile);

		mCurrTile = mMoveTargetTile;
		mMoveTargetTile = null;

		trans.localPosition = mCurrTile.Position;
	}

	public bool IsMoving() {
		return mMoveTargetTile != null;
	}

	protected void OnFadeComplete(UITweener tween) {
		alphaProcess = null;
		objectManager.OnCheckFadeEnd(this);
	}

	public virtual bool IsShufflable() {
		return false;
	}

	protected virtual void MoveCompleted() {
	}

	/// <summary>
	/// The effect object is shown, then hidden by IvkShowEffEnd after the clip's length.
	/// </summary>
	protected virtual void ActivateShowEffAni(string main_ani_name = null, bool is_show_person = false) {
		if(!string.IsNullOrEmpty(main_ani_name) && animationObj != null)
			ActiveAnimation.Play(animationObj, main_ani_name, AnimationOrTween.Direction.Forward);

		if(aniShowEff != null) {
			aniShowEff.gameObject.SetActive(true);

			string nameEffShow = !is_show_person ? "ShowEff" : "ShowEffPerson";
			ActiveAnimation.Play(aniShowEff, nameEffShow, AnimationOrTween.Direction.Forward);
			Invoke("IvkShowEffEnd", aniShowEff[nameEffShow].length);
		}
	}

	private void IvkShowEffEnd() {
		if(aniShowEff == null)
			return;

		aniShowEff.gameObject.SetActive(false);
	}

	protected virtual float PlayDropEvent() {
		if(aniDrop == null)
			return 0.0f;

		// Random.Range with ints excludes the maximum, so this picks ObjectDrop1 to ObjectDrop5.
		string nameAni = string.Format("ObjectDrop{0}", Random.Range(1, 6));

		ActiveAnimation.Play(aniDrop, nameAni, AnimationOrTween.Direction.Forward);
		float aniTime = aniDrop[nameAni].length;

		// Raised by 100 so that the falling sprite draws above the others; Clear lowers it again.
		sprShape.depth = sprShape.depth + PIECE_MODE_RANGE;

		return aniTime;
	}
}
