/*
 * Maps one event node of an XML table: XmlSerializer fills each public field from the child
 * element named in its attribute, so the element strings must match the XML while field names may
 * differ. A missing element leaves its field at 0 or null. The dates stay as raw strings.
 */
using System.Xml.Serialization;

// 100억 이벤트
[XmlRootAttribute("Node")]
public class BillionStageData
{
    [XmlElementAttribute("MissionID")]
    public int mission_id;

    [XmlElementAttribute("EventStartDate")]
    public string start_date;

    [XmlElementAttribute("EventEndDate")]
    public string end_date;

    [XmlElementAttribute("StageID")]
    public int target_stage_id;

    [XmlElementAttribute("ItemID")]
    public int item_id;

    [XmlElementAttribute("FirstRewardCount")]
    public int first_reward_count;

    [XmlElementAttribute("SecondRewardCount")]
    public int second_reward_count;

    [XmlElementAttribute("ThirdRewardCount")]
    public int third_reward_count;

    /// <summary>
    /// Fields record1 to record4 read elements Npc1 to Npc4, and npc1_reward to npc4_reward read
    /// Npc1OverReward to Npc4OverReward.
    /// </summary>
    [XmlElementAttribute("Npc1")]
    public int record1;

    [XmlElementAttribute("Npc2")]
    public int record2;

    [XmlElementAttribute("Npc3")]
    public int record3;

    [XmlElementAttribute("Npc4")]
    public int record4;

    [XmlElementAttribute("Npc1OverReward")]
    public int npc1_reward;

    [XmlElementAttribute("Npc2OverReward")]
    public int npc2_reward;

    [XmlElementAttribute("Npc3OverReward")]
    public int npc3_reward;

    [XmlElementAttribute("Npc4OverReward")]
    public int npc4_reward;
}
