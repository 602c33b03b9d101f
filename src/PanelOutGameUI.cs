/*
 * Groups the out-game menus and slides chosen groups in or out together. Slide tests each
 * SlideParts bit, calls the matching menu's slide, and returns the longest duration.
 * UpdateMoveMenu shows each area arrow only when a further area exists in that direction. The
 * three buy buttons all go through OnClick to open the shop.
 */
using UnityEngine;

public class PanelOutGameUI : UIPopupPanel
{
    public OutGameBottom bottomUI;
    public OutGameTop topUI;
    public StageMoveMenu moveUI;
    public EventStageMenu eventStageUI;
    public FacebookMenu facebookUI;
    public PanelBottomRanking rankingUI;
    public AreaName areaNameUI;
    public NoticeList noticeList;

    [SerializeField] private GameObject btnBuyCash;
    [SerializeField] private GameObject btnBuyShop;
    [SerializeField] private GameObject btnBuyHeart;

    /// <summary>
    /// These are bit flags. Bottom_Normal has the same value as EventMenu. Slide tests the
    /// EventMenu bit to move the event menu, the social menu and the normal bottom bar together.
    /// All adds up to 63, so it fits in the byte that Slide takes.
    /// </summary>
    public enum SlideParts
    {
        Null = 0,
        AreaName = 1,
        Top = 1 << 1,
        AreaMove = 1 << 2,
        Upper = Top | AreaMove,
        ShortcutMenu = 1 << 3,
        EventMenu = 1 << 4,
        Menus = ShortcutMenu | EventMenu,
        Bottom_Normal = 1 << 4,
        Bottom_Ranking = 1 << 5,
        All = AreaName | Top | AreaMove | Menus | Bottom_Ranking,
    }

    private void Awake()
    {
        UIEventListener.Get(btnBuyCash).onClick = OnClick;
        UIEventListener.Get(btnBuyShop).onClick = OnClick;
        UIEventListener.Get(btnBuyHeart).onClick = OnClick;
    }

    /// <summary>
    /// The result is the longest of the slide times of the parts that were asked for, so a caller
    /// can wait once for every part. It returns 0 when no bit matches.
    /// </summary>
    public float Slide(byte parts, bool is_in)
    {
        float maxTime = 0.0f;

        if ((parts & (int)SlideParts.AreaName) > 0)
            maxTime = Mathf.Max(maxTime, areaNameUI.Slide(is_in));

        if ((parts & (int)SlideParts.Top) > 0)
            maxTime = Mathf.Max(maxTime, topUI.Slide(is_in));

        if ((parts & (int)SlideParts.AreaMove) > 0)
            maxTime = Mathf.Max(maxTime, UpdateMoveMenu(is_in));

        if((parts & (int)SlideParts.EventMenu) > 0)
            maxTime = Mathf.Max(maxTime, eventStageUI.Slide(is_in));

        if ((parts & (int)SlideParts.EventMenu) > 0)
            maxTime = Mathf.Max(maxTime, facebookUI.Slide(is_in));

        if ((parts & (int)SlideParts.EventMenu) > 0)
            maxTime = Mathf.Max(maxTime, bottomUI.SlideNormal(is_in));

        if ((parts & (int)SlideParts.Bottom_Ranking) > 0)
            maxTime = Mathf.Max(maxTime, rankingUI.SlideRanking(is_in));

        return maxTime;
    }

    /// <summary>
    /// It returns the longer of the two arrow slide times.
    /// </summary>
    private float UpdateMoveMenu(bool is_in)
    {
        float maxTime = 0.0f;

        if(is_in)
        {
            int curArea = AreaManager.Instance.SelectedArea;

            int minArea = InfoManager.Instance.GetConfigIntValue("MIN_AREA_ID");
            // Each arrow slides in only if a neighbouring area exists. For example, when curArea
            // equals MIN_AREA_ID, the left arrow slides out and only the right one appears.
            maxTime = Mathf.Max(maxTime, moveUI.SlideLeft(curArea > minArea));

            int maxArea = InfoManager.Instance.GetConfigIntValue("MAX_AREA_ID");
            maxTime = Mathf.Max(maxTime, moveUI.SlideRight(curArea < maxArea));

            moveUI.CheckEventScratchData(curArea);
        }
        else
        {
            maxTime = Mathf.Max(maxTime, moveUI.SlideLeft(false));
            maxTime = Mathf.Max(maxTime, moveUI.SlideRight(false));

            // Sliding out hides both arrows and clears the event scratch data that the slide-in
            // set.
            moveUI.ClearEventScratchData();
        }

        return maxTime;
    }

    private void OnClick(GameObject clicked)
    {
        if(clicked == btnBuyCash)
            AreaManager.Instance.ProcessOpenShop(true);
        else if (clicked == btnBuyShop)
            AreaManager.Instance.ProcessOpenShop(false);
        else if (clicked == btnBuyHeart)
            AreaManager.Instance.ProcessOpenShop(false);
    }
}
