/*
 * Test panel that spawns numbered items into a grid. Clicking one sets the selected stage's
 * visible number to the item's name and switches to the Play phase. DeleteAllItem destroys the
 * menu checkboxes and every child of this panel's own transform, then resets the scroll position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelTest : UIPopupPanel
{

    [SerializeField]
    private GameObject prefabItem;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UIPanel draggablePanel;

    [SerializeField]
    private UITable tableItem;
    [SerializeField]
    private GameObject prefabCashItem;

    private List<GameObject> listItems = new List<GameObject>();
	public List<UICheckbox> listMenuItems = new List<UICheckbox>();

    public void AddItem(int index)
    {
        GameObject item = NGUITools.AddChild(grid.gameObject, prefabItem);
        // The name is the index as text; OnClick parses it back, so it must stay numeric.
        item.name = index.ToString();
        // Every direct child that has a UILabel shows the same index; children without one are
        // skipped.
        for (int i = 0, imax = item.transform.childCount; i < imax; ++i)
        {
            Transform t = item.transform.GetChild(i);
            if (t == null)
            {
                continue;
            }

            UILabel widget = t.gameObject.GetComponent<UILabel>();
            if (widget == null)
            {
                continue;
            }
            widget.text = item.name;
        }

        UIEventListener.Get(item).onClick = OnClick;
        listItems.Add(item);

        // Reposition and Refresh run after each add so the grid layout and scroll bounds include
        // the new item.
        grid.Reposition();
        draggablePanel.Refresh();
    }

	public void DeleteAllItem()
	{
		// Loops over listMenuItems and destroys each menu checkbox.
		for (int i = 0; i < listMenuItems.Count; ++i) 
		{
			DestroyObject( listMenuItems[i].gameObject );
		}
		listMenuItems.Clear ();

		int childCount = transform.childCount;

		if( childCount <= 0 )
			return;
		// Walks from the last child down so DestroyImmediate does not shift children that have not
		// been visited yet.
		for( int i = childCount-1;  i >= 0 ; -- i )
		{
			Transform t = transform.GetChild(i);
			if( t == null )
				continue;
			NGUITools.DestroyImmediate( t.gameObject );
		}

		// Pulls the view back inside its bounds and, when a SpringPanel is present, retargets it
		// to the origin.
		draggablePanel.gameObject.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
		SpringPanel sp = draggablePanel.GetComponent<SpringPanel>();
		if (sp)
		{
			sp.target = Vector3.zero;
		}
		listItems.Clear();
    }

    private void OnClick(GameObject clicked)
    {
        // Only objects created by AddItem act on a click.
        if (listItems.Contains(clicked) == false)
        {
            return;
        }

        AccountManager.Instance.SelectedStage.visible_num = System.Convert.ToInt32(clicked.name);
        PhaseManager.Instance.ChangePhase(CommonDefine.Phase.Play);
    }
}
