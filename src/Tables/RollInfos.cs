/*
 * XmlSerializer reads _RefRollData into RollData rows. Each row pairs an id with an activated_id,
 * a complete-form flag and an image.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefRollData")]
public class RollInfos
{
	[XmlElement("Node")]
	public List<RollData> list { get; set; }
}

public class RollData
{
	public int id;
	public int activated_id;
	public bool is_complete_form;
	public string default_img;
}
