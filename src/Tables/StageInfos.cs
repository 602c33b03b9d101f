/*
 * XmlSerializer reads _RefStage into StageData rows, each holding a stage id, an area id, a locked
 * flag and an icon id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefStage")]
public class StageInfos
{
	[XmlElement("Node")]
	public List<StageData> list { get; set; }
}

public class StageData
{
	public int id;
	public int area_id;
	public bool is_locked;
	public int icon_id;
}
