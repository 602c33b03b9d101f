/*
 * Lets the player pick a new direction for a board piece. Show records the piece and its current
 * direction, redraws the preview, disables the direction buttons that may not be chosen, then
 * plays the popup. A direction button or the exit button stores the choice in mTargetDirection and
 * calls Close. OnOut then reports it to StageManager, as ProcessUseItem with the direction index
 * or as OnStepEnd when none was picked.
 */
using UnityEngine;

public class PanelPopupSelectDirection : UIPopupDropAniPanel
{
	[System.Serializable]
	public class DirButton
	{
		public GameObject	btnDir			= null;
		public UISprite		sprButton		= null;
	}

	private const float		ROTATION_ANGLE			= 60.0f;
	
	//==================================================
	// REFERENCES
	//==================================================
	[SerializeField] private GameObject		btnExit			= null;
	[SerializeField] private UILabel		labelTitle		= null;
	[SerializeField] private UISprite		sprImg			= null;
	[SerializeField] private UISprite		sprArrow1		= null;
	[SerializeField] private UISprite		sprArrow2		= null;
	[SerializeField] private UISprite		sprAdditionalImg	= null;
	[SerializeField] private UISprite		sprAdditionalArrow	= null;
	[SerializeField] private UISprite		sprAdditionalImg2	= null;
	[SerializeField] private UISprite		sprAdditionalArrow2	= null;
	
	[SerializeField] private Transform		transDir		= null;
	
	/// <summary>
	/// Indexed by the integer value of Defines.Direction. SetActiveButton and OnClick therefore
	/// need at least Direction.MAX entries, in that order.
	/// </summary>
	public DirButton[]						btnDirs			= null;
	
	//==================================================
	// MEMBERS
	//==================================================
	private Defines.Direction				mCurrDirection;
	
	// 결과 전달용
	private Piece								mTargetPiece			= null;
	/// <summary>
	/// MAX means no direction was chosen. It is the value on open, after the exit button, and after
	/// ProcessUseItem has been called.
	/// </summary>
	private Defines.Direction					mTargetDirection		= Defines.Direction.MAX;
	/// <summary>
	/// Set only by Close. OnOut reports to StageManager only when this is true, so closing the
	/// panel any other way sends nothing.
	/// </summary>
	private bool							mIsClose				= false;
	
	//==================================================
	private void Awake()
	{
		mLayerValue = 0x00000100;
		
		// 버튼
		UIEventListener.Get(btnExit).onClick	= OnClick;
		for(int n=0, cnt=btnDirs.Length; n<cnt; n++)
		{
			UIEventListener.Get(btnDirs[n].btnDir).onClick	= OnClick;
		}
	}
	
	void Start()
	{
		labelTitle.text		= Localization.Localize("Popup_SelectDir_Title");

		sprAdditionalImg.gameObject.SetActive(false);
		sprAdditionalArrow.gameObject.SetActive(false);

		sprAdditionalImg2.gameObject.SetActive(false);
		sprAdditionalArrow2.gameObject.SetActive(false);
	}
	
	protected override void OnOut()
	{
		base.OnOut();
		
		mTargetPiece		= null;

		sprAdditionalImg.gameObject.SetActive(false);
		sprAdditionalArrow.gameObject.SetActive(false);

		sprAdditionalImg2.gameObject.SetActive(false);
		sprAdditionalArrow2.gameObject.SetActive(false);
		
		if(mIsClose)
		{
			if(mTargetDirection != Defines.Direction.MAX)
			{
				StageManager.Instance.ProcessUseItem((int)mTargetDirection);
				mTargetDirection	= Defines.Direction.MAX;
			}
			else
			{
				StageManager.Instance.OnStepEnd();	// 취소(턴넘김)
			}

			
			mIsClose			= false;
		}
	}
	
	
	#region COMMON_METHODS
	public void Show(Piece target_piece)
	{
		mTargetPiece		= target_piece;
		mCurrDirection		= target_piece.Direction;
		mTargetDirection	= Defines.Direction.MAX;
		mIsClose			= false;

		UpdateShape();
		
		UIPopupPanelManager.PlayPopup(this);
	}

	//--------------------------------------------------
	public void Close()
	{
		mIsClose			= true;

		Out();
	}
	#endregion
	
	#region LOGIC_METHODS
	private void UpdateShape()
	{
		// 방향.
		switch(mCurrDirection)
		{
		case Defines.Direction.North:	transDir.localRotation = Quaternion.identity;			break;
		case Defines.Direction.NorthEast:	transDir.localRotation = Quaternion.identity;		break;
		// Only SouthEast and NorthWest rotate the direction marker, by -60 degrees around Z. The
		// other four directions keep the identity rotation.
		case Defines.Direction.SouthEast:	transDir.localRotation = Quaternion.Euler(0, 0, -60);break;
		case Defines.Direction.South:	transDir.localRotation = Quaternion.identity;			break;
		case Defines.Direction.SouthWest:	transDir.localRotation = Quaternion.identity;		break;
		case Defines.Direction.NorthWest:	transDir.localRotation = Quaternion.Euler(0, 0, -60);break;
		}
		
		// 기본 이미지.
		sprImg.spriteName	= Piece.GetImageName(mTargetPiece.Upgrade, mTargetPiece.Type, mCurrDirection,
												false, mTargetPiece.IsAllColorMode);
		sprImg.MakePixelPerfect();
		Piece.SetPieceArrowSprites(sprArrow1, sprArrow2, sprImg.transform, mCurrDirection, mTargetPiece.Upgrade);
		
		// 버튼 처리
		for(int n=0, cnt=btnDirs.Length; n<cnt; n++)
		{
			// All buttons are re-enabled first, because the panel is reused and an earlier Show
			// may have disabled different ones.
			SetActiveButton(n, true);
		}
		
			// 현재 방향인 버튼은 비활성화
			SetActiveButton((int)mCurrDirection, false);

			// 지폐라면 현재방향의 정반대 방향을 지울것!
			if(mTargetPiece.Upgrade == Defines.CoinUpgrade.WadsofBill)
			{
				Defines.Direction	oppositeDir	= GameData.GetOppositeDir(mCurrDirection);
				SetActiveButton((int)oppositeDir, false);
			}

		// 추가 다이렉션
		Defines.Direction	dir1, dir2, dir3;
		// Each additional direction the piece already has gets its button disabled. The first two
		// also get a preview drawn as a Bill piece, while a third only loses its button. Start and
		// OnOut hide these previews again.
		mTargetPiece.GetAdditionalDir(out dir1, out dir2, out dir3);
		if(dir1 != Defines.Direction.MAX)
		{
			SetActiveButton((int)dir1, false);
			
			sprAdditionalImg.gameObject.SetActive(true);
			sprAdditionalImg.spriteName	= Piece.GetImageName(Defines.CoinUpgrade.Bill, mTargetPiece.Type, dir1,
												false, mTargetPiece.IsAllColorMode);
			sprAdditionalImg.MakePixelPerfect();
			Piece.SetPieceArrowSprites(sprAdditionalArrow, null, sprAdditionalImg.transform, dir1, Defines.CoinUpgrade.Bill);

		}
		if(dir2 != Defines.Direction.MAX)
		{
			SetActiveButton((int)dir2, false);

			sprAdditionalImg2.gameObject.SetActive(true);
			sprAdditionalImg2.spriteName	= Piece.GetImageName(Defines.CoinUpgrade.Bill, mTargetPiece.Type, dir2,
				false, mTargetPiece.IsAllColorMode);
			sprAdditionalImg2.MakePixelPerfect();
			Piece.SetPieceArrowSprites(sprAdditionalArrow2, null, sprAdditionalImg2.transform, dir2, Defines.CoinUpgrade.Bill);
		}
		if(dir3 != Defines.Direction.MAX)
		{
			SetActiveButton((int)dir3, false);
		}
	}
	//--------------------------------------------------
	private void SetActiveButton(int dir, bool enable)
	{
		DirButton	btn	= btnDirs[dir];
		btn.btnDir.collider.enabled	= enable;
		// A disabled button loses its collider, so it ignores clicks, and is drawn at 0.2 alpha.
		btn.sprButton.alpha			= enable ? 1.0f : 0.2f;
	}
	#endregion
	
	#region EVENT_HANDLER
	public void OnClick(GameObject clicked)
	{
		if(clicked == btnExit)
		{
			mTargetDirection = Defines.Direction.MAX;
			Close();
		}
		else
		{
			// Matches the clicked object against each direction button, and the matching index
			// becomes the chosen direction. An object that matches no button is ignored.
			for(int n=0, cnt=(int)Defines.Direction.MAX; n<cnt; n++)
			{
				if(clicked == btnDirs[n].btnDir)
				{
					mTargetDirection = (Defines.Direction)n;
					Close();
					break;
				}
			}
		}
	}
	#endregion

	private void FixedUpdate()
	{
		// Escape acts like the exit button, so OnOut calls OnStepEnd.
		if(isKeydownEscape())
		{
			OnClick(btnExit);
		}
	}
}
