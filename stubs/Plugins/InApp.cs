// Stands in for the billing plug-in: nothing is ever paid here. A purchase fails, and the inventory
// holds only what a test put there through InAppManager.SetPurchase.
using System;
using System.Collections.Generic;

public static class InAppListener
{
	public static Action<List<string>> QueryInventorySucceededEventExtra;
	public static Action<string, string> PurchaseSucceededEvent;
	public static Action<string> PurchaseFailedEvent;
}

public class InAppManager
{
	static InAppManager sInstance = new InAppManager();
	public static InAppManager Instance { get { return sInstance; } }

	List<string> mOwned = new List<string>();

	// For tests only: the product counts as bought and not yet consumed.
	public static void SetPurchase(string sku)
	{
		sInstance.mOwned.Add(sku);
	}

	public void Init()
	{
	}

	// A product that a test marked bought completes (and is consumed) with a JSON receipt; any other
	// purchase fails.
	public void Purchase(string sku)
	{
		if (mOwned.Remove(sku))
		{
			if (InAppListener.PurchaseSucceededEvent != null)
				InAppListener.PurchaseSucceededEvent(sku, "{\"ProductID\":\"" + sku + "\",\"PurchaseData\":\"test:" + sku + "\",\"Signature\":\"\"}");
		}
		else if (InAppListener.PurchaseFailedEvent != null)
		{
			InAppListener.PurchaseFailedEvent(sku);
		}
	}

	public void QueryInventory()
	{
		if (InAppListener.QueryInventorySucceededEventExtra != null)
			InAppListener.QueryInventorySucceededEventExtra(new List<string>(mOwned));
	}
}
