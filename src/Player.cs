/*
 * Map avatar showing a player's photo and a heart sprite. Activate fills it from a PlayerInfo,
 * taking the photo from a cached file under persistentDataPath/profile or downloading it through
 * WWWManager and caching it as PNG. SetPos records the origin and widget depths. SetMove and
 * Rollback tween it out and back with iTween, and each OnMoveEnd flips mMoved. Play runs the
 * "Popup" clip and reports AreaManager.StepEnd(0) when it finishes. Clear drops the data, stops
 * tweens and reparents the object so it can be reused.
 */
using UnityEngine;
using System;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Seconds per iTween move, used both for moving out and for moving back.
	/// </summary>
	private const float ICON_MOVE_TIME		= 0.3f;
	private const string ICON_MOVE_EASE		= "easeInQuad";

	/// <summary>
	/// Depth stride per layer in SetPos.
	/// </summary>
	private const int DEFAULT_DEPTH		= 10;

	private static readonly string HertSpriteOn		= "ranking_article_coin_button";
	private static readonly string HertSpriteOff	= "ranking_article_coin_button_off";

	[SerializeField]
	protected Animation aniObj;

	[SerializeField]
	protected UIWidget[] targetWidget;				// 이미지, 외곽선을 바로 구하지 않고 좀더 확실한 위치를 주기 위해 사용

	[SerializeField]
	protected UITexture texPhoto;

	[SerializeField]
	protected GameObject objPhotoRoot;

	protected GameObject obj;
	protected Transform trans;

	
	private Defines.PlayerInfo mPlayerInfo;

	private PlayerManager.VoidDelegate mCallback;
	
	/// <summary>
	/// Position from the last SetPos; Rollback tweens back here.
	/// </summary>
	private Vector3 mOriginPos;
	
	/// <summary>
	/// Flipped by every OnMoveEnd, so it is true after moving out and false after returning.
	/// </summary>
	private bool mMoved;
	/// <summary>
	/// True while a tween runs; OnClick ignores clicks then.
	/// </summary>
	private bool mMoving;
	/// <summary>
	/// Set by SetPhotoRoot; when false, OnMoveEnd hides the photo root after a return trip.
	/// </summary>
	private bool mRootVisible;

	public UISprite hertSprite;

	/// <summary>
	/// Lets Awaken run once, though both Awake and Activate call it, in either order.
	/// </summary>
	protected bool mIsAwaken;

	///////////////////////////////////////////////////////////////////////////////////////////////

	public Defines.PlayerInfo Info { get { return mPlayerInfo; } }
	public bool IsMoved { get { return mMoved; } }
	public Vector3 Position { get { return trans.localPosition; } }

	///////////////////////////////////////////////////////////////////////////////////////////////
	#region pre-process

	void Awake()
	{
		Awaken();
	}

	/// <summary>
	/// Virtual so subclasses can skip the heart sprite lookup.
	/// </summary>
	protected virtual void Awaken()
	{
		if (mIsAwaken) return;
		mIsAwaken = true;

		obj = gameObject;
		trans = transform;

		if (targetWidget.Length > 0)
		{
            for (int i = 0 ; i < targetWidget.Length ; ++i)
            {
                // Each pass overwrites the field, so hertSprite ends as the child sprite of the
                // last widget, or null if that widget has none.
                hertSprite = targetWidget[i].GetComponentInChildren<UISprite>();
            }
          
		}
	}


	/// <summary>
	/// Safe to call before Awake because it calls Awaken first.
	/// </summary>
	public void Activate(Defines.PlayerInfo info, PlayerManager.VoidDelegate callback)
	{
		Awaken();
		// data setting
		mPlayerInfo = info;
		mCallback = callback;
		
		mMoved = false;
		mMoving = false;

		if (!string.IsNullOrEmpty(mPlayerInfo.photoURL))
		{
			setPhoto(mPlayerInfo.photoURL);
		}
		else
		{
			SetPhoto(null);
		}

		// Runs after the photo step, so an NPC's Resources portrait replaces whatever setPhoto
		// set.
		if (info.IsNPC)
		{
			SetNPCPortrait(info.UID);
		}

		SetStamina();
	}

	void SetNPCPortrait(string NPCID)
	{
		// A UID "abc" loads "Portrait/abc"; a missing resource hides the texture.
		string path = "Portrait/" + NPCID;
		Texture2D portrait = Resources.Load(path) as Texture2D;
		texPhoto.mainTexture = portrait;

		texPhoto.gameObject.SetActive(texPhoto.mainTexture != null);
	}

	void setPhoto(string strProfileURL)
	{
		// Only http or https URLs are handled; any other non-empty string leaves the texture as it
		// was.
		if (strProfileURL.Contains("http://") || strProfileURL.Contains("https://"))
		{
			// The cache key is only the URL's last segment: a URL ending in p.jpg maps to
			// persistentDataPath/profile/p.jpg, so two URLs with the same file name share one
			// file.
			string strFileName = System.IO.Path.GetFileName(strProfileURL);
			string strFolderPath = Application.persistentDataPath;


			string strSaveFilePath = strFolderPath + "/profile/" + strFileName;

			if (System.IO.File.Exists(strSaveFilePath))
			{
				byte[] data = System.IO.File.ReadAllBytes(strSaveFilePath);
				if (data != null)
				{
					// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded
					// image.
					Texture2D photoImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
					photoImage.LoadImage(data);
					photoImage.Apply();

					texPhoto.mainTexture = photoImage;

					texPhoto.gameObject.SetActive(true);
				}
			}
			else
			{
				// The result arrives later in OnProfileLoadComplete.
				WWWManager.Instance.LoadWWWAsync(strProfileURL, new WWWManager.CallbackLoadComplete(OnProfileLoadComplete));
			}
		}
	}

	private void OnProfileLoadComplete(WWWManager.WWWObject wwwObject)
	{
		if (!WWWManager.IsSuccessWWWObject(wwwObject))
			return;

		// A download for an avatar since cleared, or refilled with another photo, is dropped.
		if (mPlayerInfo == null || mPlayerInfo.photoURL != wwwObject.url)
			return;

		texPhoto.mainTexture = wwwObject.Texture;
		texPhoto.gameObject.SetActive(true);

		// This saves under mPlayerInfo.photoURL, the URL that was downloaded.
		saveProfileImageToLocal(mPlayerInfo.photoURL, wwwObject.Texture);
	}

	public void saveProfileImageToLocal(string profileURL, Texture2D tex)
	{
		// Null URLs and URLs shorter than 4 characters are not cached.
		if (profileURL == null || profileURL.Length < 4) return;
		string strFileName = System.IO.Path.GetFileName(profileURL);
		string strFolderPath = Application.persistentDataPath;

		string strProfileFolder = strFolderPath + "/profile/";
		string strSaveFilePath = strProfileFolder + strFileName;


		// The folder is created first because WriteAllBytes needs an existing directory.
		System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(strProfileFolder);
		if (!dInfo.Exists)
		{
			dInfo.Create();
		}

		// Always PNG data, even when the file name has another extension.
		byte[] pngData = tex.EncodeToPNG();
		System.IO.File.WriteAllBytes(strSaveFilePath, pngData);
		pngData = null;

	}

	/// <summary>
	/// The null branch hides the photo.
	/// </summary>
	private void SetPhoto(Texture2D photo)
	{
		if (photo != null)
		{
			texPhoto.gameObject.SetActive(true);
			texPhoto.mainTexture = photo;
		}
		else
		{
			texPhoto.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Shows the off sprite when AccountManager reports the player as blocked, otherwise the on
    /// sprite; does nothing when Awaken found no heart sprite.
    /// </summary>
    public void SetStamina()
    {
		if (hertSprite == null)
			return;

        hertSprite.spriteName = AccountManager.Instance.IsBlockedPlayer(mPlayerInfo) ? HertSpriteOff : HertSpriteOn;        
    }

	public void SetPhotoRoot(bool visible)
	{
		mRootVisible = visible;
		objPhotoRoot.SetActive(visible);
	}

	/// <summary>
	/// Widget depth is DEFAULT_DEPTH * layer_depth + index, e.g. layer 2 with three widgets gives
	/// 20, 21, 22.
	/// </summary>
	public void SetPos(Vector3 pos, int layer_depth)
	{
		trans.localPosition = pos;
		mOriginPos = pos;

		for (int i = 0, maxCount = targetWidget.Length; i < maxCount; i++)
		{
			targetWidget[i].depth = DEFAULT_DEPTH * layer_depth + i;
		}
	}

	/// <summary>
	/// Nulling mPlayerInfo also makes a pending download for this avatar drop its result.
	/// </summary>
	public virtual void Clear(Transform trans_parent)
	{
		if (texPhoto != null)
		{
			texPhoto.mainTexture = null;
			SetPhoto(null);
		}

		trans.parent = trans_parent;

		mPlayerInfo = null;
		mCallback = null;

		mMoved = false;
		mMoving = false;

		mRootVisible = false;

		iTween.Stop(obj);
	}

	#endregion



	///////////////////////////////////////////////////////////////////////////////////////////////
	#region play


	public void Play(bool is_show)
	{
		ActiveAnimation animation = null;
		if (is_show)
		{
			animation = ActiveAnimation.Play(aniObj, "Popup", AnimationOrTween.Direction.Forward);	
		}
		else 
		{
			animation = ActiveAnimation.Play(aniObj, "Popup", AnimationOrTween.Direction.Reverse);	
		}

		// When no animation starts, the step ends at once so the area sequence does not wait for a
		// callback.
		if (animation != null)
		{
			animation.onFinished = OnAniEnd;
		}
		else
		{
			AreaManager.Instance.StepEnd(0);
		}

		
	}

	private void OnAniEnd(ActiveAnimation anim)
	{
		AreaManager.Instance.StepEnd(0);
	}

	#endregion


	///////////////////////////////////////////////////////////////////////////////////////////////

	public void SetMove(Vector3 target)
	{
		// Reset to false so the toggle in OnMoveEnd marks the avatar as moved; the root is shown
		// for the trip.
		mMoved = false;
		iTween.Stop(obj);
		objPhotoRoot.SetActive(true);

		Move(target);
	}

	private void Move(Vector3 target)
	{
		mMoving = true;

		// iTween calls "OnMoveEnd" on this object by name, so renaming that method stops the
		// completion handling.
		iTween.MoveTo(obj, iTween.Hash(
			"position", target,
			"islocal", true,
			"easeType", ICON_MOVE_EASE,
			"time", ICON_MOVE_TIME,
			"oncomplete", "OnMoveEnd")
		);
	}

	/// <summary>
	/// Moving out turns mMoved from false to true; returning turns it from true to false.
	/// </summary>
	private void OnMoveEnd()
	{
		mMoving = false;
		mMoved = !mMoved;

		if ((!mMoved) && (!mRootVisible))
		{
			objPhotoRoot.SetActive(false);
		}
	}

	public void Rollback()
	{
		// Nothing to undo when at the origin and not tweening.
		if ((!mMoved) && (!mMoving))
		{
			return;
		}

		iTween.Stop(obj);

		mMoved = true;		// 강제로 True를 체크하여, 내부에서 OnMoveEnd가 mMoved False로 변경할 수 있도록 한다.

		Move(mOriginPos);
	}

	///////////////////////////////////////////////////////////////////////////////////////////////
	#region event-handler

	private void OnClick()
	{
		if (mMoving)
			return;

		if (mCallback != null)
			mCallback(this);
	}

	#endregion
}
