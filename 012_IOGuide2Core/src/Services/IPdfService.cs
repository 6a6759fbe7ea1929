/*
 * Adds no members to IDocumentService; it only gives a separately resolvable service type.
 */
namespace IOGuide2.Core.Services
{
    public interface IPdfService : IDocumentService
    {
    }
}
