/*
 * Gives, for a module, a specification path, and opens its specification or its online document.
 */
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    public interface ISpecificationService
    {
        string GetPath(ISolmetorModule module);

        void OpenSpecification(ISolmetorModule module);

        void OpenOnlineDocument(ISolmetorModule module);
    }
}
