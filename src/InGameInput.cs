/*
 * Tracks a drag across the board and builds a chain of selected pieces that must share one color
 * and sit on connectable tiles, drawing pooled line and bill objects between them. SetActivate
 * subscribes OnCheckDragging and OnInputEnd to DragProcessor's drag events. Each drag update
 * raycasts under the pointer and then does one of three things: extends the chain, undoes the last
 * link when the drag returns to the second-to-last piece, or ignores the update. The static
 * Line.LineType and Line.LineRealType hold the chain's color and are shared with Line and
 * LineBills, which redraw when it changes. On drag end a long enough chain, if the tutorial
 * accepts it, recolors its all-color pieces, turns input off and calls StageManager.OnStepEnd; any
 * other chain is discarded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class InGameInput : MonoBehaviour
{

	[SerializeField] private Camera gameCamera;
	[SerializeField] private GameObject objDragProcessor;
    [SerializeField] private Transform transNGUIRoot;

    /// <summary>
    /// Activate가 되었을 시 발생
    /// </summary>
	[HideInInspector]
	public static event Action<bool> onActiveCollider = delegate { };
	/// <summary>
	/// Gates both drag handlers and is changed only through SetActivate.
	/// </summary>
	private bool is_activated = false;

	/// <summary>
	/// Chain of selected pieces in drag order; while a drag is building a chain, its last entry is
	/// last_selected.
	/// </summary>
	private List<Piece> listInputed;
	private Piece last_selected;
    private float mInputCancelRange = 0f;
    /// <summary>
    /// One-bit mask for the Default layer, set in Awake and used to limit RaycastAll.
    /// </summary>
    private int mGuiLayer = 0;
    /// <summary>
    /// Set while a popup is shown; both drag handlers return early while it is true.
    /// </summary>
    private bool mIsExistPopup = false;

    /// <summary>
    /// Previous pointer position and normalized move direction, used to pick among several raycast
    /// hits; ClearValues zeroes both.
    /// </summary>
    Vector3 mPrevPos;
    Vector3 mMoveDir;

    [SerializeField] private GameObject prefabLine;
    [SerializeField] private GameObject prefabBills;
    [SerializeField] private GameObject objLineParent;

    /// <summary>
    /// Pools of hidden Line and LineBills objects; listActivatedLines holds one pair per chain link
    /// in link order, with a null LineBills when the link has no bill, so the last pair always
    /// belongs to the newest link.
    /// </summary>
    private Queue<Line> queueLine;
    private Queue<LineBills> queueLinebills;
    private List<KeyValuePair<Line, LineBills>> listActivatedLines;

    /// <summary>
    /// Collections are created here so they exist before Initialize or any drag callback runs.
    /// </summary>
    public InGameInput()
    {
        queueLine = new Queue<Line>();
        queueLinebills = new Queue<LineBills>();
        listActivatedLines = new List<KeyValuePair<Line, LineBills>>();
        listInputed = new List<Piece>();
    }

	/// <summary>
	/// Exposes the live list, not a copy, so callers see later additions and Clear.
	/// </summary>
	public List<Piece> SelectedList
	{
        get { return listInputed; }
	}

	public bool IsActivated
	{
		get { return is_activated; }
	}

	private void Awake()
	{
		mInputCancelRange = (int)(Screen.width / 2.19f);
        mInputCancelRange *= mInputCancelRange;
        mGuiLayer = 1 << LayerMask.NameToLayer(Defines.LayerName.Default);
    }

    private void OnEnable()
    {
        // Popup events are subscribed only while the component is enabled, so popup state is not
        // tracked while it is disabled.
        UIPopupLayerPanel.onPopupShow += OnPopupShow;
        UIPopupLayerPanel.onPopupClear += OnPopupClear;
    }

    private void OnDisable()
    {
        UIPopupLayerPanel.onPopupShow -= OnPopupShow;
        UIPopupLayerPanel.onPopupClear -= OnPopupClear;
    }

    private void OnPopupShow()
    {
        mIsExistPopup = true;
    }

    private void OnPopupClear()
    {
        mIsExistPopup = false;
    }

    public void Initialize(int max_count)
    {
        InitLinePool(max_count);
    }

    /// <summary>
    /// Returns the Type of the first piece not in all-color mode, or None when the list is empty or
    /// holds only all-color pieces; e.g. [all-color, Red, Blue] gives Red.
    /// </summary>
    private Defines.ColorType GetLineColor()
    {
        if (listInputed.Count == 0)
            return Defines.ColorType.None;

        Defines.ColorType target_color = Defines.ColorType.None;
        for (int i = 0, cnt = listInputed.Count; i < cnt; ++i)
        {
            if (listInputed[i].IsAllColorMode)
                continue;
            target_color = listInputed[i].Type;
            break;
        }
        return target_color;
    }

	/// <summary>
	/// Handles one drag update at a screen position and extends the chain, shortens it by one, or
	/// leaves it as it is.
	/// </summary>
	private void OnCheckDragging(Vector3 pos)
	{
		if (!is_activated)
			return;

        if (mIsExistPopup)
            return;

        // The ray ignores the drag z, and every hit on the Default layer along it is a candidate.
        var raycasts = Physics.RaycastAll(gameCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f)), float.PositiveInfinity, mGuiLayer);
        // With nothing under the pointer, the end piece only loses its highlight; it stays in the
        // chain and remains last_selected.
        if(raycasts.Length == 0)
        {
            if (last_selected) {
                last_selected.SetSelected(false);
            }
            return;
        }

        //-- 그래픽 카드별 raycast 의 결과가 다른 경우가 존재하여 강제적으로 가장 가까운 piece 객체를 선택하도록 수정
        if (mPrevPos != pos)
        {
            // The direction changes only when the pointer moves, so a repeated position reuses the
            // old direction; the first update measures from Vector3.zero.
            mMoveDir = (pos - mPrevPos).normalized;
            mPrevPos = pos;
        }
        //-- 방향 백터와의 내적을 계산하여 가장 가까운 오브젝트를 찾음
        int targetIndex = 0;
        // Keeps the hit whose screen offset from the pointer points most along the move direction,
        // and ties keep the earlier hit; e.g. moving right, a hit to the right scores about 1 and
        // one to the left about -1.
        for (int i = 1, cnt = raycasts.Length; i < cnt; ++i)
        {
            Vector3 target1 = gameCamera.WorldToScreenPoint(raycasts[targetIndex].transform.position);
            Vector3 target2 = gameCamera.WorldToScreenPoint(raycasts[i].transform.position);

            float dot_result1 = Vector3.Dot(mMoveDir, (target1 - pos).normalized);
            float dot_result2 = Vector3.Dot(mMoveDir, (target2 - pos).normalized);
            if (dot_result1 < dot_result2)
            {
                targetIndex = i;
            }
        }


        Piece target_piece = raycasts[targetIndex].transform.GetComponent<Piece>();

        // Touching the current end piece again does nothing.
        if (target_piece == null || target_piece == last_selected)
            return;

        // Pieces without a tile, or whose tile reports IsValidForItem false, are skipped.
        if (target_piece.CurrTile == null || target_piece.CurrTile.IsValidForItem == false)
            return;

        if (target_piece as PieceQuestion != null && 
            ((PieceQuestion)target_piece).IsTouchable() == false)
        {
            return;
        }

        if (last_selected) {
            last_selected.SetSelected(false);
        }

        int count = listInputed.Count;
        if(count > 0)
        {
            //-- 노란 돌, 타입이 같지 않은 조각 처리
            if(target_piece.Type != Line.LineType && 
               target_piece.IsAllColorMode == false)
            {
                // A piece of another type is rejected only when the chain already has a real color
                // that differs from it; a chain made only of all-color pieces still accepts it.
                var line_color = GetLineColor();
                if (line_color != Defines.ColorType.None && 
                    line_color != target_piece.Type)
                {
                    return;
                }
            }

            // Connectivity is checked against the current end tile, so each link joins two
            // consecutive pieces.
            if (BaseObject.objectManager.IsConnectable(last_selected.CurrTile, target_piece.CurrTile) == false)
                return;

            // A piece already in the chain is never added again. Only the piece at index count-2
            // is accepted, and that undoes the last link: chain A,B,C dragged back onto B frees
            // C's line pair and drops C, leaving A,B.
            int old_index = listInputed.IndexOf(target_piece);
            if (old_index >= 0)
            {
                if(old_index == count - 2)
                {
                    // The last pair is the removed link's pair, because AddSelectionEffect adds
                    // exactly one pair for each piece appended after the first.
                    FreeLines(listActivatedLines[listActivatedLines.Count - 1]);
                    listInputed.Remove(last_selected);
                    last_selected = target_piece;
                    last_selected.SetSelected(true);

                    // The color is recomputed after the removal; if only all-color pieces remain,
                    // LineRealType becomes None and LineType falls back to the first piece's own
                    // Type.
                    var type = GetLineColor();
                    if (type != Defines.ColorType.None)
                    {
                        Line.LineRealType = type;
                        Line.LineType = type;
                    }
                    else
                    {
                        Line.LineRealType = Defines.ColorType.None;
                        Line.LineType = listInputed[0].Type;
                    }

                    if (listInputed.Count > 0)
                    {
                        PlayInputSE();
                    }  
                }
                return;
            }
            // Runs before the piece is appended, so AddSelectionEffect sees the chain and
            // last_selected without the new piece.
            AddSelectionEffect(target_piece);
        }
        else
        {
            // The first piece must pass IsTouchable, and its own Type seeds LineType.
            if (BaseObject.objectManager.IsTouchable(target_piece.CurrTile) == false)
            {
                if(last_selected)
                    last_selected.SetSelected(false);
                return;
            }
            Line.LineType = target_piece.Type;
        }

        listInputed.Add(target_piece);
        // LineRealType stays None while every piece so far is all-color; otherwise both properties
        // take the first real color.
        var realType = GetLineColor();
        if (realType != Defines.ColorType.None)
        {
            Line.LineRealType = realType;
            Line.LineType = realType;
        }
        target_piece.SetSelected(true);
        last_selected = target_piece;

        PlayInputSE();
    }

    /// <summary>
    /// Plays one sound step past Input for each piece after the first, capped at Input5; e.g. three
    /// pieces play Input + 2. This relies on the SEType values from Input to Input5 being
    /// consecutive.
    /// </summary>
    private void PlayInputSE()
    {
        int se_offset = (int)Defines.SEType.Input;
        se_offset += (listInputed.Count - 1);
        if (se_offset > (int)Defines.SEType.Input5)
            se_offset = (int)Defines.SEType.Input5;
        AudioResources.Instance.Play((Defines.SEType)se_offset);
    }

    /// <summary>
    /// Draws the link from last_selected's tile to the new piece's tile. When the new position
    /// earns an upgrade, it also places a bill on the new tile facing the link direction, and it
    /// stores both as one pair so FreeLines can undo the link.
    /// </summary>
    private void AddSelectionEffect(Piece selected)
    {
        Line obj = GetEmptyLine();
        if(obj != null)
        {
            obj.Activate(last_selected.CurrTile.Position, selected.CurrTile.Position);
        }

        LineBills obj2 = null;
        // listInputed does not yet hold selected here, so its count is the number of pieces before
        // the new one.
        Defines.CoinUpgrade upgrade = GetUpgradeType(listInputed, selected);
        if(upgrade != Defines.CoinUpgrade.None)
        {
            obj2 = GetEmptyLinebills();

            Defines.ObjectInfo info;
            info.type = Line.LineType;
            info.upgrade_dir = last_selected.CurrTile.GetDirection(selected.CurrTile);
            obj2.Activate(selected.CurrTile.Position, info, upgrade);
        }

        AddLinesDataToList(obj, obj2);
    }    

	/// <summary>
	/// Runs when the drag ends; it removes the end piece's highlight and then either discards the
	/// chain or commits it.
	/// </summary>
	private void OnInputEnd(Vector3 pos)
	{
		if (!is_activated) {
            return;
        }

        if (mIsExistPopup)
            return;

        float inputPosDist = 10000f;
        if (last_selected != null)
		{
            Vector3 lastSelectPos = gameCamera.WorldToScreenPoint(last_selected.CurrTile.gameObject.transform.position);
            pos.z = lastSelectPos.z = 0f;
            inputPosDist = (pos - lastSelectPos).magnitude;

            last_selected.SetSelected(false);
		}

        // MIN_INPUT_COUNT from the config is the minimum chain length; a chain the tutorial
        // rejects gets int.MaxValue, so it is always discarded.
        int min = InfoManager.Instance.GetConfigIntValue("MIN_INPUT_COUNT");
        if (TutorialManager.Instance.IsValidInput(listInputed) == false)
            min = int.MaxValue;

        float dpiDiff = 1f;
        if (Screen.dpi > 320f) {
            dpiDiff = Screen.dpi / 320f;
        }
        mInputCancelRange = 45 * Piece.ColliderRadiusRate * 2.5f * dpiDiff;

        // Discarding clears the list and all line state but leaves input active for the next drag.
        if (listInputed.Count < min) {
			listInputed.Clear();
			ClearValues();
		}
		else
		{
            // Equal types mean a real color was found, so all-color pieces take that color and
            // leave all-color mode. In an all-color chain LineRealType is None, so those pieces
            // take the first piece's Type but keep the mode.
            bool is_change_line_type = Line.LineType == Line.LineRealType;
            for (int i = 0, cnt = listInputed.Count; i < cnt; ++i)
            {
                if (listInputed[i].IsAllColorMode == false)
                    continue;

                listInputed[i].ChangeColor(Line.LineType);
                if (is_change_line_type)
                {
                    listInputed[i].ClearAllColorMode();
                }
            }
            
            // Input is turned off before OnStepEnd, and the chain stays in SelectedList until
            // Clear.
            SetActivate(false);
			StageManager.Instance.OnStepEnd();
		}
	}

    public void Clear()
    {
        SetActivate(false);
        listInputed.Clear();
    }

	/// <summary>
	/// Sets the flag, toggles the drag processor object, raises onActiveCollider, resets selection
	/// and lines, and adds or removes one subscription of each drag handler per call.
	/// </summary>
	public void SetActivate(bool activated)
	{
		is_activated = activated;
		objDragProcessor.SetActive(activated);

		onActiveCollider(activated);
		
		ClearValues();

		if (activated)
		{
			DragProcessor.OnDragging += OnCheckDragging;
			DragProcessor.OnDragEnd += OnInputEnd;
		}
		else
		{
			DragProcessor.OnDragging -= OnCheckDragging;
			DragProcessor.OnDragEnd -= OnInputEnd;
		}
	}

    /// <summary>
    /// Resets the chain end, both static line colors and the drag direction, and returns every
    /// active line and bill to its pool; listInputed is left unchanged.
    /// </summary>
    private void ClearValues()
    {
        last_selected = null;
        Line.LineType = Defines.ColorType.None;
        Line.LineRealType = Defines.ColorType.None;
        mPrevPos = Vector3.zero;
        mMoveDir = Vector3.zero;

        ClearAllLines();
    }

    /// <summary>
    /// Decides which upgrade, if any, the piece appended after list earns, by walking the chain and
    /// counting only pieces that have no upgrade of their own.
    /// </summary>
    public static Defines.CoinUpgrade GetUpgradeType(List<Piece> list, Piece selected) {
        // A selected piece that already carries an upgrade always gets the Coin bill.
        if (selected.Upgrade != Defines.CoinUpgrade.None) {
            return Defines.CoinUpgrade.Coin;
        }

        int offsetCount = 0;
        int curUpgrade = 0;
        int continueCount = 0;

        int upgradeMaxCount = InfoManager.Instance.GetConfigIntValue("MAX_UPGRADE_COUNT");
        int i, icnt, j, jcnt;
        for (i = 0, icnt = list.Count; i < icnt; ++i) {
            Piece cur_piece = list[i];
            if (cur_piece.Upgrade != Defines.CoinUpgrade.None) {
                ++continueCount;
                continue;
            }

            // The threshold is the next level's GetNeedPiece count plus offsetCount. A plain piece
            // at effective position p (0-based, upgraded pieces skipped) raises the level when p
            // >= threshold - 1.
            PieceUpgradeData next_data = InfoManager.Instance.GetUpgradeData(curUpgrade + 1);
            j = next_data.GetNeedPiece(AccountManager.Instance.EasyMode) + offsetCount;
            if ((i - continueCount) >= (j - 1))
            {
                // Crossing the top level restarts at 0 and shifts later thresholds by that level's
                // need, so the pattern repeats along a long chain.
                if (curUpgrade == upgradeMaxCount - 1) {
                    offsetCount += next_data.GetNeedPiece(AccountManager.Instance.EasyMode);
                    curUpgrade = 0;
                }
                else {
                    curUpgrade += 1;
                }
            }
        }

        // Applies the same test to selected, whose effective position is list.Count minus the
        // upgraded pieces. With needs 3 then 5, no upgraded pieces and MAX_UPGRADE_COUNT at least
        // 2, a 2-piece list returns enum value 1, a 3-piece list returns None and a 4-piece list
        // returns enum value 2.
        PieceUpgradeData target_data = InfoManager.Instance.GetUpgradeData(curUpgrade + 1);
        j = target_data.GetNeedPiece(AccountManager.Instance.EasyMode) + offsetCount;
        if ((i - continueCount) >= (j - 1)) {
            return (Defines.CoinUpgrade)(curUpgrade + 1);
        }
        return Defines.CoinUpgrade.None;
    }

#region Manage Lines
    /// <summary>
    /// Creates count hidden Line objects under objLineParent; bills are not prefilled and are
    /// created only on demand.
    /// </summary>
    private void InitLinePool(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject obj = NGUITools.AddChild(objLineParent, prefabLine);
            queueLine.Enqueue(obj.GetComponent<Line>());
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses and reactivates a pooled Line, or instantiates a new one when the pool is empty, so
    /// the pool grows past the Initialize count when needed.
    /// </summary>
    private Line GetEmptyLine()
    {
        Line target = null;
        if (queueLine.Count == 0)
        {
            GameObject obj = NGUITools.AddChild(objLineParent, prefabLine);
            target = obj.GetComponent<Line>();
        }
        else
        {
            target = queueLine.Dequeue();
            target.gameObject.SetActive(true);
        }
        return target;
    }

    private LineBills GetEmptyLinebills()
    {
        LineBills target = null;
        if (queueLinebills.Count == 0)
        {
            GameObject obj = NGUITools.AddChild(objLineParent, prefabBills);
            target = obj.GetComponent<LineBills>();
        }
        else
        {
            target = queueLinebills.Dequeue();
            target.gameObject.SetActive(true);
        }
        return target;
    }

    private void AddLinesDataToList(Line data1, LineBills data2)
    {
        KeyValuePair<Line, LineBills> pair = new KeyValuePair<Line, LineBills>(data1, data2);
        listActivatedLines.Add(pair);
    }

    /// <summary>
    /// Clears each present object, which unsubscribes its shape updates, hides it and returns it to
    /// its pool. It then removes the first pair equal to data, comparing both members.
    /// </summary>
    private void FreeLines(KeyValuePair<Line, LineBills> data)
    {
        Line line = data.Key;
        LineBills bills = data.Value;

        if (line != null)
        {
            line.Clear();
            line.gameObject.SetActive(false);
            queueLine.Enqueue(line);
        }

        if(bills != null)
        {
            bills.Clear();
            bills.gameObject.SetActive(false);
            queueLinebills.Enqueue(bills);
        }

        listActivatedLines.Remove(data);
    }

    /// <summary>
    /// Frees from the front until the list is empty, and each FreeLines call removes one pair.
    /// </summary>
    private void ClearAllLines()
    {
        while (listActivatedLines.Count > 0)
        {
            FreeLines(listActivatedLines[0]);
        }
    }
#endregion
}
