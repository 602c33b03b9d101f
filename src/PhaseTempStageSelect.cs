/*
 * Stage select phase: init adds one panelTest entry per stage from 1 to the max count, enter fades
 * in, and leave turns each checked menu item into a readied start item.
 */
using UnityEngine;

public class PhaseTempStageSelect : PhaseBase {
	public PanelTest panelTest;

	public override void OnInit() {
		for (int i = 1, n = InfoManager.Instance.GetMaxStages(true); i <= n; ++i) {
			panelTest.AddItem(i);
		}
	}

	public override void OnEnter() {
		FadeProcess.Fade(false, 0.5f);
	}
	
	public override void OnLeave() {
		// Clears earlier choices first so selections from previous leaves don't pile up.
		AccountManager.Instance.GetSelectedStartItems().Clear();
		for (int i = 0, count = panelTest.listMenuItems.Count; i < count; ++i) {
			if (panelTest.listMenuItems[i].isChecked) {
				// The item object's name is the item id; Convert.ToInt32 throws on a non-numeric
				// name. Each checked id is readied and added to inventory once.
				int id = System.Convert.ToInt32(panelTest.listMenuItems[i].gameObject.name);
				AccountManager.Instance.ReadyStartItem(id);
				AccountManager.Instance.UpdateInventory(id, 1);
			}
		}
	}
}
