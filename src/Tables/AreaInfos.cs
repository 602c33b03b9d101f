/*
 * XmlSerializer reads a _RefArea root into AreaInfos, and each Node element becomes one AreaData
 * row.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefArea")]
public class AreaInfos
{
	[XmlElement("Node")]
	public List<AreaData> list { get; set; }
}

public class AreaData
{
	public int id;
	public string name;
	public int width;
	public int height;
}
