/*
 * XmlSerializer reads a _RefPieceData root into PieceData rows, one per Node element. Each row
 * keys a piece by its integer type and names the images and line parts drawn for it. A field whose
 * element is absent stays null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefPieceData")]
public class PieceInfos
{
	[XmlElement("Node")]
	public List<PieceData> list { get; set; }
}

public class PieceData
{
	public int type;
	public string default_img;
	public string bill_img;
	public string bill_img_diagonal;
	public string bill_wad_img;
	public string bill_wad_img_diagonal;
	public string bill_4way_img;
	public string great_img_default;
	public string great_img_activated;
	public string bomb_img;
	public string energy_img;
	public string question_img;
	public string bullet_up_img;
	public string bullet_left_img;
	public string bullet_right_img;
	public string bullet_down_img;
	public string line_bg;
	public string line_top;
	public string line_bubble;
}
