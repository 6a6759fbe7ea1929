/*
 * Outcomes of comparing one item's online value with its project value.
 */
namespace IOGuide2.Core.Models
{
    public enum ComparisonResult
    {
        Match,
        Mismatch,
        NotPresentInProject,
        CommunicationFailed
    }
}
