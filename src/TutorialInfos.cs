/*
 * XmlSerializer root for the tutorial list; each Node becomes one TutorialData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRootAttribute("_RefTutorial")]
public class TutorialInfos
{
    [XmlElementAttribute("Node")]
    public List<TutorialData> list { get; set; }
}
