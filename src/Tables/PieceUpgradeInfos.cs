/*
 * XmlSerializer reads _RefPieceUpgrade into PieceUpgradeData steps, and GetNeedPiece picks the
 * easy-mode count or the normal one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("_RefPieceUpgrade")]
public class PieceUpgradeInfos
{
	[XmlElement("Node")]
	public List<PieceUpgradeData> list { get; set; }
}

public class PieceUpgradeData
{
	public int step;
	public int score;
	public int need_piece;
	public int need_piece_easy;

	// Chain length that makes this upgrade.
	public int GetNeedPiece(bool easyMode)
	{
		// With need_piece 5 and need_piece_easy 3, easy mode gives 3.
		return easyMode ? need_piece_easy : need_piece;
	}
}
