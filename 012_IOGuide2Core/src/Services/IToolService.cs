/*
 * Loadable lists of base and external tools, with execution, insertion at an index, removal,
 * moving up or down, and saving to a path.
 */
using System.Collections.Generic;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    public interface IToolService : ILoadableService
    {
        IList<ToolItem> BaseTools { get; }

        IList<ToolItem> ExternalTools { get; }

        void Execute(ToolItem toolItem);

        void Insert(int index, ToolItem toolItem);

        void Remove(ToolItem toolItem);

        void MoveUp(ToolItem toolItem);

        void MoveDown(ToolItem toolItem);

        void Save(string path);
    }
}
