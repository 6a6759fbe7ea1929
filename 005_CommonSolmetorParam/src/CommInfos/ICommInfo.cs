/*
 * Memberless interface whose instances CommParam hands to each of its port reads and writes.
 */
namespace Common.SolmetorParam.CommInfos
{
    public interface ICommInfo
    {
    }
}
