/*
 * Shows an integer as a row of NGUI digit sprites, with an optional sign sprite in front.
 * SetAwaken runs once, from Awake or from the first SetValue. It works out the largest value the
 * digit slots can show and caches the start x for Left or Right alignment. SetValue then names
 * each sprite from prefix plus one digit, hides the unused leading slots, and places the visible
 * sprites side by side using widths from GetSpriteWidth.
 */
using UnityEngine;

public class CountDisplay : MonoBehaviour {
	public enum AlignType {
		None,
		Center,
		Left,
		Right
	}

	public string prefix;
		
	public float widthScaleRate = 1;

	[SerializeField]
	private UISprite[] sprNums;
	[SerializeField]
	private UISprite sprSign;

	public AlignType alignType;
	private int mMaxNumber;
	private float mStartPos;

	private Transform transSign;
	private bool isAwaked = false;

	#region Unity Scripting
	
	void Awake() {
		SetAwaken();
	}
	
	private void SetAwaken() {
		if(isAwaked)
			return;
		isAwaked = true;

		// With 3 digit sprites this gives 10^3 - 1 = 999, which is the clamp for larger
		// magnitudes.
		int maxCount = (int)Mathf.Pow(10, sprNums.Length);
		mMaxNumber = maxCount - 1;

		switch(alignType) {
		case AlignType.None:
		case AlignType.Center:
			mStartPos = 0;
			break;
		case AlignType.Left:
			if(sprSign == null) {
				mStartPos = sprNums[0].transform.localPosition.x;
			}
			else {
				mStartPos = sprSign.transform.localPosition.x;
			}
			break;
		case AlignType.Right:
			mStartPos = sprNums[sprNums.Length - 1].transform.localPosition.x;
			break;
		}

		transSign = sprSign != null ? sprSign.gameObject.transform : null;
	}
	
	#endregion
	
	#region Public Methods

	public void SetValue(int number) {
		SetAwaken();

		// 숫자를 쪼개서 (자릿수에 해당하는)sprite를 표시해준다.
		int num = Mathf.Abs(number);
		if (num > mMaxNumber) {
			num = mMaxNumber;
		}

		string numStr = num.ToString();
		float totalWidth = 0;

		if (sprSign != null) {
			sprSign.spriteName = number >= 0 ? string.Format("{0}+", prefix) : string.Format("{0}-", prefix);
			sprSign.MakePixelPerfect();

			totalWidth += GetSpriteWidth(sprSign);
		}

		// This is the count of unused leading slots: 4 slots showing 57 give 2, so slots 0 and 1
		// are hidden and slots 2 and 3 show 5 and 7.
		int iTemp = sprNums.Length - numStr.Length;

		for(int i=0, imax=sprNums.Length; i<imax; i++) {
			UISprite _sprNum = sprNums[i];

			if(i < iTemp) {
				_sprNum.gameObject.SetActive(false);
			}
			else {
				_sprNum.gameObject.SetActive(true);
				_sprNum.spriteName = string.Format("{0}{1}", prefix, numStr[i - iTemp]);
				_sprNum.MakePixelPerfect();

				totalWidth += GetSpriteWidth(_sprNum);
			}
		}

		if(alignType == AlignType.None)
			return;


		// Each sprite is placed at the running left edge plus anchor times its width, so 0 puts
		// its position at its left edge and 1 at its right edge.
		float anchor = 0.5f;
		float startPos = 0.5f;

		switch(alignType) {
		case AlignType.Center:
			// A row 60 wide starts at -30, which centres it on the parent origin.
			startPos = -totalWidth * 0.5f;
			break;
		case AlignType.Left:
			startPos = mStartPos;
			anchor = 0f;
			break;
		case AlignType.Right:
			// Right alignment ends the row at the cached x of the last digit slot.
			startPos = mStartPos - totalWidth;
			anchor = 1f;
			break;
		}

		if(sprSign != null) {
			float signWidth = GetSpriteWidth(sprSign);

			transSign.localPosition = new Vector3(startPos + signWidth*anchor, 0, 0);
			startPos += signWidth;
		}

		for(int i=0, imax=sprNums.Length; i<imax; i++) {
			UISprite _sprNum = sprNums[i];

			if(i < iTemp)
				continue;

			// 위치 정리
			float width = GetSpriteWidth(_sprNum);
			_sprNum.transform.localPosition = new Vector3(startPos + width * anchor, 0, 0);

			startPos += width;
		}
	}

	private float GetSpriteWidth(UISprite spr) {
		Rect _outerUV = NGUIMath.ConvertToPixels(spr.outerUV, spr.mainTexture.width, spr.mainTexture.height, true);

		float pixelSize = spr.atlas.pixelSize;
		// The width is the atlas pixel width times pixelSize, rounded, and carries the sign of the
		// x scale, so a mirrored sprite yields a negative width.
		float width = Mathf.RoundToInt(_outerUV.width * pixelSize) * Mathf.Sign(spr.cachedTransform.localScale.x);

		width *= widthScaleRate;

		return width;
	}

	public void UpdateDepth(int depth) {
		for(int i=0, imax= sprNums.Length; i<imax; i++) {
			sprNums[i].depth = depth;
		}

		if(sprSign != null) {
			sprSign.depth = depth;
		}
	}
	
	#endregion
}
