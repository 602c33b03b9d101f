/*
 * World map popup that rebuilds its content each time it comes in. It creates one WorldMapContent
 * child per area under the map panel and fills a recycled scroll list with WorldNavContent rows.
 * Both use the keys of InfoManager's area data in its enumeration order. The rebuild is deferred
 * through Invoke with zero delay. Close, the close button and escape all end in Out.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelPopupWorldMap : UIPopupDropAniPanel
{
    public static int[] colorIndex = { 1, 2, 3, 4, 5, 6, 7 };
	#region local Property
	[SerializeField]
	private GameObject m_btnClose;
    [SerializeField]
    private WorldMapContent m_WorldMapChildContent;
	[SerializeField]
	private GameObject m_mapPanel;


    [SerializeField]
    private UIDraggablePanel2 scroll;

	#endregion

    /// <summary>
    /// Instances created by DeployAreaStar; ClearObjects destroys them before each rebuild.
    /// </summary>
    List<WorldMapContent> m_listAreaStars = new List<WorldMapContent>();
    /// <summary>
    /// Area keys in the same order as the scroll rows; OnChangeIndex reads it by row index.
    /// </summary>
    List<int>             m_listAreaID    = new List<int>();

    void Awake()
    {
        CommonDefine.AddClickEventListener(m_btnClose, onClick);
    }

    void Start () 
	{
		
	}

    override protected void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        UpdateList();
    }

    protected override void OnOut() 
    {
        base.OnOut();
    }

    #region Interface Function
    public void Show()
	{
		UIPopupPanelManager.PlayPopup(this);
	}

	public void Close()
	{
		Out ();
	}
	#endregion

    #region WorldMap Local Function

	void ClearObjects()
	{
		foreach(WorldMapContent it in m_listAreaStars)
		{
			DestroyObject(it.gameObject);
		}
		m_listAreaStars.Clear();
        m_listAreaID.Clear();
	}


	void DeployAreaStar()
	{
		ClearObjects ();

        int loopCount = InfoManager.Instance.GetAreaDataArray.Count;
		foreach (KeyValuePair<int, AreaData> it in InfoManager.Instance.GetAreaDataArray)
		{
            WorldMapContent go = Object.Instantiate(m_WorldMapChildContent) as WorldMapContent;
            go.m_areaID = it.Key;
            go.gameObject.transform.SetParent(m_mapPanel.transform);
            go.gameObject.transform.localScale = Vector3.one;
            go.Show();
			m_listAreaStars.Add( go );
            m_listAreaID.Add( it.Key );
        }        
	}

    void UpdateList()
    {
        // Cancelling first keeps repeated OnIn calls from queuing more than one rebuild.
        CancelInvoke("IvkActivate");
        Invoke("IvkActivate", 0f);
    }
    void IvkActivate()
    {
        DeployAreaStar();
        // DeployAreaStar already filled this list from the same source; it is cleared and refilled
        // so the scroll list gets one key per area.
        m_listAreaID.Clear();

        foreach (KeyValuePair<int, AreaData> it in InfoManager.Instance.GetAreaDataArray)
        {
             m_listAreaID.Add( it.Key );
        }
        
        scroll.Init(m_listAreaID.Count, OnChangeIndex);
    }

    void OnChangeIndex(UIListItem item, int index)
    {
        // The name is set before the range check, so hidden spare rows are also renamed.
        item.Target.name = index.ToString();
        if (m_listAreaID.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }

        item.Target.SetActive(true);
        WorldNavContent widget = item.Target.GetComponent<WorldNavContent>();
        if (widget != null)
        {
            // The row index maps to the area key at the same position in m_listAreaID.
            widget.areaID = m_listAreaID[index];
            widget.Show();
        }
    }

    #endregion
    #region Event Function
    void onClick(GameObject go)
	{
		if (go == m_btnClose)
		{
			Out ();
		}
	}
    #endregion

    void FixedUpdate()
    {
        if(isKeydownEscape())
        {
            onClick( m_btnClose );
        }
    }
}
