/*
 * XML root ImportList, whose repeated Import elements fill Imports.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IOGuide2.Core.Models
{
  [XmlRoot("ImportList")]
  public class ImportList
  {
    [XmlElement("Import")]
    public List<Import> Imports { get; set; }
  }
}
