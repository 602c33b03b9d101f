/*
 * Each Node of a _RefSE root becomes an SEData with an id, a file name and a float volume.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefSE")]
public class SEInfos
{
	[XmlElement("Node")]
	public List<SEData> list { get; set; }
}

public class SEData
{
	public int id;
	public string file_name;
	public float volume;
}
