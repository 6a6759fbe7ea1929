/*
 * Tree model for an I/O being added; changing its firmware swaps that I/O's tree node for a new
 * node built from the repository's module for the chosen version. The replacement keeps the node's
 * position in IOList. When no node holds io, or the repository has no entry for that version,
 * nothing changes. Any exception is logged instead of thrown.
 */
using System;
using System.Linq;

using IOGuide2.Core.Models;
using IOGuide2.Models;
using IOGuide2.Services;

namespace IOGuide2.ViewModels;

public class AddIOPropertyTreeModel : IOPropertyTreeModel
{
    public NATreeViewNode NATreeViewNode { get; }

    public AddIOPropertyTreeModel(NATreeViewNode naTreeViewNode, SolmetorIO io, bool isVersionEditable, bool isPropertiesEditable) : base(io, isVersionEditable, isPropertiesEditable)
    {
        NATreeViewNode = naTreeViewNode ?? throw new ArgumentNullException(nameof(naTreeViewNode));
    }

    public override void ApplyCompatibleFWVersion(SolmetorIO io, Revision firmwareVersion)
    {
        // To avoid copy uncompatible version settings.
        try
        {
            var targetNode = NATreeViewNode.IOList.FirstOrDefault(x => x.Module == io);
            if (targetNode is not null && io.RepositoryValue.FirmwareVersions.TryGetValue(firmwareVersion, out var versionIO))
            {
                var newModule = versionIO.Clone();
                var index = NATreeViewNode.IOList.IndexOf(targetNode);
                NATreeViewNode.IOList.RemoveAt(index);
                NATreeViewNode.IOList.Insert(index, new IOTreeViewNode(newModule, false));
            }
        }
        catch (Exception ex)
        {
            SingletonBase<LogService>.This.AddLog(ex, false);
        }
    }
}
