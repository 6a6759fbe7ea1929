/*
 * Tree node for an NA module that builds its I/O child list from the module's expansion slots when
 * constructed.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class NATreeViewNode : TreeViewNode<SolmetorNA, NAValidationCodes>
  {
    public override string Name => Module.BaseName;

    public IOTreeViewNodes IOList { get; }

    public NATreeViewNode(SolmetorNA na) : base(na)
    {
      IOList = new IOTreeViewNodes(this);
      foreach (var slot in Module.IOExpansionSlot)
        IOList.Add(new IOTreeViewNode(slot, true));

      // To update names in each nodes
      IOList.UpdateConfigurator();
    }
  }
}
