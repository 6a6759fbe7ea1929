/*
 * Writes a Project to a path, through SaveAs synchronously or through DocumentationAsync
 * asynchronously, and exposes a FileFilter string.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    /// <summary>
    /// Document Service 의 Interface
    /// </summary>
    public interface IDocumentService
    {
        string FileFilter { get; }
        void SaveAs(Project project, string path);
        Task DocumentationAsync(Project project, string path);
    }
}
