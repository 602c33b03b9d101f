/*
 * A _RefGameConfig root deserializes into key and data pairs, one per Node. The values stay
 * strings, so callers parse them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefGameConfig")]
public class ConfigInfos
{
	[XmlElement("Node")]
	public List<ConfigData> list { get; set; }
}

public class ConfigData
{
	public string key;
	public string data;
}
