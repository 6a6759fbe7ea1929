/*
 * Child collection of an NA node that links each added I/O node to its owner and clears the link
 * on removal. After every change it revalidates the whole NA/IO configuration and refreshes every
 * node's name.
 */
using System.Collections.Specialized;
using System.Linq;
using Common.SolmetorParam.Collections;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class IOTreeViewNodes : HierarchicalObservableCollection<NATreeViewNode, IOTreeViewNode>
  {
    public IOTreeViewNodes(NATreeViewNode owner) : base(owner) { }

    protected override bool CheckParent(IOTreeViewNode item)
    {
      // An item that already has a parent is refused, so a node sits in at most one list.
      return item.Parent is null;
    }

    protected override void SetParent(IOTreeViewNode item)
    {
      item.Parent = this.Owner;
    }

    protected override void ResetParent(IOTreeViewNode item)
    {
      item.Parent = null;
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      // Revalidate before base notification so listeners see fresh slots, names and errors.
      UpdateConfigurator();

      base.OnCollectionChanged(e);
    }

    public void UpdateConfigurator()
    {
      // IOConfigurators is indexed in list order; errors are copied back by position i.
      var configurator = NAConfigurator.Configuration(Owner.Module, this.Select(x => x.Module).ToList());
      Owner.ValidationError = configurator.ValidationError;

      for (var i = 0; i < this.Count; i++)
      {
        var io = this[i];
        // For updating Name
        io.OnNamePropertyChanged();
        io.ValidationError = configurator.IOConfigurators[i].ValidationError;
      }
    }
  }
}
