/*
 * Shows a bill icon at a chain position that earns an upgrade, with a bubble background and
 * optional direction arrows. Activate places it, stores the upgrade and the direction, and
 * subscribes UpdateShape to Line.onChangeLineType so the icon follows the chain color. Clear
 * resets the stored values, hides the arrows and unsubscribes.
 */
using UnityEngine;

public class LineBills : MonoBehaviour
{
	//========================================================================
	// SerializeFields
    [SerializeField] private UISprite sprItem;
    [SerializeField] private UISprite sprBack;
    [SerializeField] private UISprite sprArrow0;
    [SerializeField] private UISprite sprArrow1;
    [SerializeField] private Animation animationObject;

	//========================================================================
	// Variables
    private Transform trans;
    private Transform transImg;
    private Defines.CoinUpgrade mTargetUpgrade;
    /// <summary>
    /// Direction.MAX is the value held before Activate and after Clear.
    /// </summary>
    private Defines.Direction mTargetDir = Defines.Direction.MAX;

	//========================================================================
	// Unity Callback Functions
    private void Awake()
    {
        trans = transform;
        transImg = sprItem.gameObject.transform;
    }
    
    public void Activate(Vector3 pos, Defines.ObjectInfo coin_info, Defines.CoinUpgrade upgrade)
    {
        trans.localPosition = pos;
        mTargetDir = coin_info.upgrade_dir;
        mTargetUpgrade = upgrade;
        UpdateShape();
        Line.onChangeLineType += UpdateShape;
    }

    public void Clear()
    {
        mTargetDir = Defines.Direction.MAX;
        mTargetUpgrade = Defines.CoinUpgrade.None;
        sprArrow0.gameObject.SetActive(false);
        sprArrow1.gameObject.SetActive(false);
        Line.onChangeLineType -= UpdateShape;
    }
    private void UpdateShape()
    {
        // Sprites change only when piece data exists for the current LineType.
        PieceData piece_data = InfoManager.Instance.GetPieceData((int)Line.LineType);
        if (piece_data == null)
            return;

        string spiteName = Piece.GetImageName(mTargetUpgrade, Line.LineType, mTargetDir
            , false, Line.LineRealType == Defines.ColorType.None);
        sprItem.spriteName = spiteName;
        sprItem.MakePixelPerfect();

        sprBack.spriteName = piece_data.line_bubble;
        sprBack.MakePixelPerfect();

        // GreatMen and None bills are shown upright without arrows; other upgrades hand rotation
        // and arrows to Piece.SetPieceArrowSprites.
        if (mTargetUpgrade == Defines.CoinUpgrade.GreatMen || mTargetUpgrade == Defines.CoinUpgrade.None)
        {
            transImg.localRotation = Quaternion.identity;
            sprArrow0.gameObject.SetActive(false);
            sprArrow1.gameObject.SetActive(false);
            return;
        }
        //-- 코인 빌 이미지 회전
        Piece.SetPieceArrowSprites(sprArrow0, sprArrow1, transImg, mTargetDir, mTargetUpgrade);
    }
}
