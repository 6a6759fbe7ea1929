/*
 * Contract for a conversion ranked by an integer Priority.
 */
namespace Common.SolmetorParam.Conversions
{
    public interface IConversion
    {
        int Priority { get; }
    }
}
