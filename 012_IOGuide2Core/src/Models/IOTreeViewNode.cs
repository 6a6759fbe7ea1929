/*
 * Tree node for one I/O module under a parent NA node. Its displayed name is derived from its
 * position in the parent's list.
 */
using System;
using System.Linq;
using Common.SolmetorParam.Collections;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class IOTreeViewNode : TreeViewNode<SolmetorIO, IOValidationCodes>
  {
    public bool IsExisting { get; }

    public NATreeViewNode Parent { get; internal set; }

    /// <summary>
    /// Counts only ID-type modules: index minus the NonIDType nodes before it, plus one, so list
    /// [A, N, B] with N NonIDType gives B slot 2-1+1=2; a detached or NonIDType node gets -1.
    /// </summary>
    public int Slot => Parent != null && !Module.NonIDType ? Parent.IOList.IndexOf(this) - Parent.IOList.Take(Parent.IOList.IndexOf(this)).Where(x => x.Module.NonIDType).Count() + 1 : -1;

    public string SlotString => Slot != -1 ? $"{Slot:D2}" : " - ";

    /// <summary>
    /// Example: slot 3, not existing, base name "X" gives "03: *X"; a NonIDType node shows " - :
    /// X".
    /// </summary>
    public override string Name => $"{SlotString}: {(IsExisting ? null : "*")}{Module.BaseName}";

    public IOTreeViewNode(SolmetorIO io, bool isExisting = false) : base(io)
    {
      IsExisting = isExisting;
    }

    /// <summary>
    /// Just to notify property change, Name
    /// </summary>
    public void OnNamePropertyChanged()
    {
      OnPropertyChanged(nameof(Name));
    }
  }
}
