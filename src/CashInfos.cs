/*
 * XmlSerializer root for the cash shop list; each Node becomes one CashData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

// 캐쉬 샵 리스트
[XmlRootAttribute("_RefCashShop")]
public class CashInfos
{
	[XmlElementAttribute("Node")]
	public List<CashData> list { get; set; }
}
