/*
 * Generic tree-node base holding a typed, non-null module with validation state; the typed module
 * is also exposed through the untyped interface.
 */
using System;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public abstract class TreeViewNode<TModule, TValidationCodes> : Validatable<TValidationCodes>, ITreeViewNode
    where TModule : class, ISolmetorModule
    where TValidationCodes : Enum
  {
    ISolmetorModule ITreeViewNode.Module => Module;

    public TModule Module { get; }

    public abstract string Name { get; }

    public TreeViewNode(TModule module)
    {
      Module = module ?? throw new ArgumentNullException(nameof(module));
    }
  }
}
