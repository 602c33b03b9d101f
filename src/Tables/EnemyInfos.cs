/*
 * XmlSerializer maps each Node of _RefEnemyData to an EnemyData. Each row holds a starting hp,
 * layer and drop flags, a byte pass filter and shape image names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefEnemyData")]
public class EnemyInfos
{
	[XmlElement("Node")]
	public List<EnemyData> list { get; set; }
}

public class EnemyData
{
	public int id;
	public int default_hp;
	public bool is_upper_layer;
	public bool is_drop_enable;
	public byte pass_filter;
	public string default_shape_img;
	public string activated_shape_img;
	public string other_shape_img;
}
