/*
 * Record for one import entry, with each value read from an attribute of an Import element.
 */
using System.Xml.Serialization;

namespace IOGuide2.Core.Models
{
  public class Import
  {
    [XmlAttribute("FileName")]
    public string FileName { get; set; }

    [XmlAttribute("SpecFileName")]
    public string SpecFileName { get; set; }

    [XmlAttribute("StartPage")]
    public uint StartPage { get; set; }

    [XmlAttribute("URL")]
    public string URL { get; set; }
  }
}
