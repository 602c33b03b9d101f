/*
 * A grid tile that tracks a roll-data form, a hit-point countdown and links to six neighbours.
 * Init places the tile and subscribes it to EventManager.onActiveCollider; SetData activates it
 * with its HP and form; SetDamage or ChangeComplete switch the form with a roll animation. Each
 * CheckDamage lowers HP and drives the blinking alert, and at zero it queues removal through
 * EventManager. Clear resets everything and unsubscribes, so the same object can be initialised
 * again.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
	const string ROLL_START_ANI = "RollStart";
	const string	ROLL_END_ANI = "RollEnd";
	const string SHAKE_ANI = "TileShake";
	const string REMOVE_ANI = "TileDrop";

	[SerializeField]	UISprite				sprImg;
	[SerializeField]	Animation				aniObj;
	[SerializeField]	GameObject				objRoot;
	[SerializeField]	GameObject				objCap;
	[SerializeField]	UISprite				sprAlert;
	[SerializeField]	GameObject				objFlip;
	[SerializeField]	Transform				transAni;
	[SerializeField]	Animation				aniShakeObj;
	[SerializeField]	Transform				transShakeRoot;
	[SerializeField]	UISprite				sprShadowImg;
	
	GameObject				obj;
	Transform				trans;
	Collider				coll;

	/// <summary>
	/// Null before SetData and after Clear; most methods return early while it is null.
	/// </summary>
	RollData				activated_RollData;

	const float				BLINK_DELAY = 0.25f;
	const int				DEFAULT_ROLL_DATA_ID = 0;

	bool					mIsValidForItem;
	/// <summary>
	/// Set by ChangeComplete; while it is true, SetDamage no longer advances the form.
	/// </summary>
	bool					mIsFixed;

	/// <summary>
	/// 0 means no countdown: the alert stays hidden and CheckDamage does nothing.
	/// </summary>
	int						mHP;
	bool					mBlink;

	Tile[] 					adjacentTiles = new Tile[6];
	
	public int IndexX
	{get; set;}
	public int IndexY
	{get; set;}
	

	public Vector3 Position
	{
		get { return trans.localPosition; }
	}

	public bool IsActivated 
	{
		get { return objRoot.activeInHierarchy;}
	}

	public bool IsValidForItem
	{
		get { return mIsValidForItem;}
	}

	void Awake()
	{
		obj = gameObject;
		trans = obj.transform;
		coll = collider;

		// Input stays off until an onActiveCollider event enables it.
		coll.enabled = false;
		IndexX = IndexY = -1;
	}

	public void Init(int indexX, int indexY, Vector3 pos)
	{
		IndexX = indexX;
		IndexY = indexY;
		
		trans.localPosition = pos;
		obj.SetActive(true);
		objRoot.SetActive(false);
		SetValid(true);

		// Each Init adds one subscription and only Clear removes it, so Init and Clear must
		// alternate.
		EventManager.onActiveCollider += OnActiveCollider;
	}

	public void SetData(int hp, int roll_data)
	{
		objRoot.SetActive(true);
		activated_RollData = InfoManager.Instance.GetRollData(roll_data);
		// Example: hp 2 becomes 3, while hp 0 stays 0 and the alert stays hidden.
		mHP = hp;
		//++ : on the first stage, Complete damage is one in the first turn.
		if ( mHP > 0 )
			++mHP;

		UpdateShape();
		UpdateAlertShape();
	}

	public float PlayEventAction(BaseObject.ActionType type)
	{
		if(aniShakeObj.isPlaying)
			aniShakeObj.Stop();

		ActiveAnimation.Play(aniObj, REMOVE_ANI, AnimationOrTween.Direction.Forward);
		
		// Raising depth by 100 draws the dropping tile above its neighbours, and Clear lowers it
		// again. The returned clip length lets the caller wait for the drop to finish.
		sprShadowImg.depth += 100;
		sprImg.depth += 100;
		sprAlert.depth += 100;

		// Stops a pending IvkRoll so the roll-end clip cannot start over the drop.
		CancelInvoke("IvkRoll");
		
		return aniObj[REMOVE_ANI].length;
	}

	void UpdateAlertShape()
	{
		// Keeps only one pending blink chain, since this method re-invokes itself.
		CancelInvoke("UpdateAlertShape");

		if( mHP == 0)
		{
			sprAlert.gameObject.SetActive(false);
			return;
		}
		
		sprAlert.gameObject.SetActive(true);
		if(  mHP > 2 )
		{
			sprAlert.spriteName = "erase1";
		}
		else
		{
			if( mHP == 1 && !(aniShakeObj.IsPlaying(SHAKE_ANI)) )
			{
				aniShakeObj.Play(SHAKE_ANI);
			}				
			
			if( mBlink )
			{
				sprAlert.spriteName = "erase1";
			}
			else
			{
				sprAlert.spriteName = "erase2";
			}
			mBlink = !mBlink;

			// The blink interval shrinks with HP: 0.5 s at mHP 2 and 0.25 s at mHP 1, where the
			// shake clip also runs.
			Invoke("UpdateAlertShape", BLINK_DELAY * mHP);
		}

		sprAlert.MakePixelPerfect();
	}

	void CheckDamage()
	{
		if( activated_RollData == null || mHP == 0 )
			return;

		// Example: SetData(2, ...) gives mHP 3, so the third call reaches 0 and queues removal.
		mHP--;

		UpdateAlertShape();

		if( mHP == 0 )
		{
			EventManager.Instance.AddRemoveTileEvent(this);			
		}
	}
	
	public void ChangeComplete()
	{
		if (StageManager.IsBonusMode)
		{
			return;	
		}

		// Only non-default forms not yet at their activated id are switched, and they go to the
		// default form. That form makes IsFlippable false, so repeat calls return early.
		if( IsFlippable() == false )
			return;
		
		if( activated_RollData == null || activated_RollData.id == activated_RollData.activated_id )
			return;
		
		mIsFixed = true;
		
		activated_RollData = InfoManager.Instance.GetRollData(DEFAULT_ROLL_DATA_ID);
		
		ApplyDamage();
	}
	
	public bool SetDamage()
	{
		if (StageManager.IsBonusMode)
		{
			return false;	
		}

		// HP drops before the form checks, so a fixed or already-activated tile still counts down.
		// True is returned only when the form advanced.
		CheckDamage();
		
		if( activated_RollData == null || activated_RollData.id == activated_RollData.activated_id )
			return false;

		if( mIsFixed )
			return false;
		
		activated_RollData = InfoManager.Instance.GetRollData(activated_RollData.activated_id);
		
		ApplyDamage();

		return true;
	}

	void ApplyDamage()
	{
		// Gives one point to the first unfinished RemoveBlueTile tier, checked in the order 100,
		// 1000, 8000, 10000, then plays the sound.
		if (activated_RollData.is_complete_form)
		{
			if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveBlueTile_100))
			{
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveBlueTile_100, 1, Defines.AchieveType.RemoveBlueTile_1000);
			}
			else if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveBlueTile_1000))
			{
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveBlueTile_1000, 1, Defines.AchieveType.RemoveBlueTile_8000);
			}
			else if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveBlueTile_8000))
			{
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveBlueTile_8000, 1, Defines.AchieveType.RemoveBlueTile_10000);
			}
			else if(!CommonDefine.isAchievementComplete(Defines.AchieveType.RemoveBlueTile_10000))
			{
				CommonDefine.SendAchievementPoint(Defines.AchieveType.RemoveBlueTile_10000, 1, Defines.AchieveType.None);
			}

			AudioResources.Instance.Play(Defines.SEType.Mass_Dead);
		}

		ActiveAnimation animation = ActiveAnimation.Play(aniObj, ROLL_START_ANI, AnimationOrTween.Direction.Forward);
		// removing animation or non animation
		if(animation == null)
		{
			UpdateShape();
			return;
		}
		
		// The sprite changes in IvkRoll, between the start and end clips, once the start clip's
		// length has passed.
		Invoke("IvkRoll", aniObj[ROLL_START_ANI].length);
	}
	
	void IvkRoll()
	{
		UpdateShape();

		ActiveAnimation.Play(aniObj, ROLL_END_ANI, AnimationOrTween.Direction.Forward);		
	}
	
	public Defines.Direction GetDirection(Tile target)
	{		
		// Linear scan that returns MAX when the target is not a neighbour. A null target matches
		// the first empty slot.
		for(int i = 0, max = adjacentTiles.Length; i < max; i++)
		{
			if(adjacentTiles[i] == target)
			{
				return (Defines.Direction)i;
			}
		}
		
		return Defines.Direction.MAX;
	}
	
	public bool IsCompleted()
	{
		if( activated_RollData == null )
			return false;
		
		return activated_RollData.is_complete_form;
	}
	
	public bool IsFlippable()
	{
		if( activated_RollData == null )
			return false;
		
		return (activated_RollData.id == DEFAULT_ROLL_DATA_ID) ? false : true;
	}
	
	void UpdateShape()
	{
		if( activated_RollData == null )
			return;
		
		sprImg.spriteName = activated_RollData.default_img;
		
		sprImg.MakePixelPerfect();
	}
	
	public void SetAdjacent(Defines.Direction dir, Tile tile)
	{
		adjacentTiles[(int)dir] = tile;
	}
	
	public Tile GetAdjacent(Defines.Direction dir)
	{
		return adjacentTiles[(int)dir];
	}
	
	public void Clear()
	{
		EventManager.onActiveCollider -= OnActiveCollider;

		for(int i = 0, max = adjacentTiles.Length; i < max; i++)
		{
			adjacentTiles[i] = null;
		}

		IndexX = IndexY = -1;
		activated_RollData = null;
		
		mIsFixed = false;

		CancelInvoke("UpdateAlertShape");
		mHP = 0;
		mBlink = false;
		
		obj.SetActive(false);
		objRoot.SetActive(false);
		objFlip.SetActive(false);
		objCap.SetActive(false);
		
		transAni.localScale = Vector3.one;
		transShakeRoot.localPosition = Vector3.zero;
		sprShadowImg.transform.localPosition = Vector3.zero;
		// Undoes the raise from PlayEventAction: a depth of 5 raised to 105 returns to 5, and
		// depths below 100 are left alone.
		if( sprShadowImg.depth >= 100 )
			sprShadowImg.depth -= 100;
		if( sprImg.depth >= 100 )
			sprImg.depth -= 100;
		if( sprAlert.depth >= 100 )
			sprAlert.depth -= 100;

		// Called after objRoot is hidden, so it only resets the flag and the cap stays hidden.
		SetValid(true);
	}

	void OnActiveCollider(bool is_active)
	{
		coll.enabled = is_active;
	}
	
	/// <summary>
	/// An invalid tile ends the step instead of being selected.
	/// </summary>
	void OnClick()
	{
		if( mIsValidForItem == false )
		{
			StageManager.Instance.OnStepEnd();
		}
		else
		{
			StageManager.Instance.SetTileClicked(this);
		}
	}
	
	public void SetValid(bool valid)
	{
		if( mIsValidForItem == valid )
			return;
		
		mIsValidForItem = valid;
		
		// The cap, shown when the tile is invalid, is only updated while objRoot is active;
		// SetData does not refresh it.
		if( objRoot.activeSelf == true )
		{
			objCap.SetActive(!valid);
		}
	}

}
