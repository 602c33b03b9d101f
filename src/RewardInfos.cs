/*
 * XmlSerializer root for the reward item list; each Node becomes one RewardData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

// 보상 아이템 리스트
[XmlRootAttribute("_RefRewardItem")]
public class RewardInfos
{
	[XmlElementAttribute("Node")]
	public List<RewardData> list { get; set; }
}
