/*
 * One compared entry: its model, online value, project value, result and message code. Only the
 * model and project value may be null.
 */
namespace IOGuide2.Core.Models
{
    public interface IComparisonItem
    {
        object? Model { get; }
        object OnlineValue { get; }

        object? ProjectValue { get; }
        ComparisonResult ComparisonResult { get; }
        OnlineComparisonCode OnlineComparisonCode { get; }
    }
}
