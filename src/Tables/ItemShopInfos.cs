/*
 * XmlSerializer reads _RefItemShop into ItemShopData rows. Each row is one shop entry with its
 * store, slot indices, payment type, price and counts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefItemShop")]
public class ItemShopInfos
{
	[XmlElement("Node")]
	public List<ItemShopData> list { get; set; }
}

public class ItemShopData
{
	public int store_type;
	public int item_id;
	public int shop_index;
	public int shop_sub_index;
	public int payment_type;
	public int item_price;
	public int item_count;
	public int bonus_count;
}
