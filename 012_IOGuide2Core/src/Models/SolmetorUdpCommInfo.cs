/*
 * Pair of instance and attribute numbers fixed at construction.
 */
using Common.SolmetorParam.CommInfos;

namespace IOGuide2.Core.Models
{
  public class SolmetorUdpCommInfo : ICommInfo
  {
    public ushort Instance { get; }

    public ushort Attribute { get; }

    public SolmetorUdpCommInfo(ushort instance, ushort attirbute)
    {
      Instance = instance;
      Attribute = attirbute;
    }
  }
}
