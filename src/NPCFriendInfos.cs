/*
 * XmlSerializer root for the NPC list; each Node becomes one NPCFriendData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRootAttribute("_RefNPCData")]
public class NPCFriendInfos
{
    [XmlElementAttribute("Node")]
    public List<NPCFriendData> list { get; set; }
}
