/*
 * Marker interface with no members, which any type can implement.
 */
namespace Common.SolmetorParam.CommBus
{
    public interface ICommBus
    {
    }
}
