/*
 * Fills a fixed set of start-item slots from the start-item cash list, sorted by shop index, and
 * plays their intro animations. Activate must run first. It clears the account's selected start
 * items, binds the slots and records whether the last slot is held back, and Play honours that
 * flag. RegisterSelectedItems later reports the item of each activated slot to the account
 * manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrepareItems : MonoBehaviour {
	#region Internal Class
	[System.Serializable()]
	public class ItemsData {
		public GameObject		obj;
		public PreCashItem		item;
		public Animation		aniobj;
	}
	#endregion

	[SerializeField] private ItemsData[] itemData;

	private bool mIsException;

	/// <summary>
	/// When the list is null every slot is hidden. Otherwise slot i shows list entry i and the
	/// extra slots are hidden: 3 items and 5 slots leave slots 3 and 4 inactive.
	/// </summary>
	public void Activate(PreCashItem.delegateActivated callback, bool exist_exception) {
		AccountManager.Instance.GetSelectedStartItems().Clear();

		List<CashItemData> aList = InfoManager.Instance.GetCashItemData(InfoManager.CashType.Start1);
		if(aList == null) {
			for (int i = 0, iMax = itemData.Length; i < iMax; ++i) {
				itemData[i].obj.SetActive(false);
			}
		}
		else {
			// 상점에서 보여주는 순서대로 정렬
			aList.Sort(delegate(CashItemData left, CashItemData right) {
																// Reads the first shop entry of each item, so each
																// id needs at least one shop record.
																int leftShopIdx = InfoManager.Instance.GetItemShopData(left.id)[0].shop_index;
																int rightShopIdx = InfoManager.Instance.GetItemShopData(right.id)[0].shop_index;
																return leftShopIdx.CompareTo(rightShopIdx);
																});

			int offset = 0;
			for (int i1 = 0, iMax = itemData.Length; i1 < iMax; ++i1) {
				int idx = offset + i1;
				if(idx >= aList.Count) {
					itemData[i1].obj.SetActive(false);
				}
				else {
					itemData[i1].obj.SetActive(true);
					itemData[i1].item.SetData(aList[offset + i1].id, callback);
				}
			}
		}

		mIsException = exist_exception;
		if (exist_exception) {
			// With one slot this disables slot 0, otherwise the last slot.
			itemData[(itemData.Length > 1) ? (itemData.Length - 1) : 0].item.SetEnable(false);
		}
	}
	
	public void UpdateData() {
		for (int i = 0, iMax = itemData.Length; i < iMax; ++i) {
			itemData[i].item.UpdateData();
		}
	}
	
	public void Play() {
		for (int i = 0, iMax = itemData.Length; i < iMax; ++i) {
			if (!itemData[i].obj.activeSelf) continue;
			// While the flag is set, the loop stops at the last slot, so that slot is never
			// animated.
			if ((mIsException) && (i == (itemData.Length - 1))) break;
			itemData[i].aniobj.Play();
		}
	}

	public void RegisterSelectedItems() {
		for (int i = 0, iMax = itemData.Length; i < iMax; ++i) {
			if (itemData[i].item.IsActivated) {
				AccountManager.Instance.ReadyStartItem(itemData[i].item.ItemID);
			}
		}
	}
}
