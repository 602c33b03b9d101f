/*
 * XmlSerializer binds each Node under _RefBillionStageData to one BillionStageData row.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefBillionStageData")]
public class BillionStageInfos
{
	[XmlElement("Node")]
	public List<BillionStageData> list { get; set; }
}
