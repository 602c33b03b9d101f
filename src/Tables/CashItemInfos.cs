/*
 * XmlSerializer reads a _RefItem root into CashItemInfos. Each Node becomes a CashItemData holding
 * an item's id, name and description texts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefItem")]
public class CashItemInfos
{
	[XmlElement("Node")]
	public List<CashItemData> list { get; set; }
}

public class CashItemData
{
	public int id;
	public string name;
	public string description;
	public int use_timing;
	public string use_description;
}
