/*
 * Each Node of a _RefIconData root becomes an IconData that pairs an icon id with its resource
 * name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefIconData")]
public class IconInfos
{
	[XmlElement("Node")]
	public List<IconData> list { get; set; }
}

public class IconData
{
	public int id;
	public string resource_name;
}
