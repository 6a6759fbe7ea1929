/*
 * Gets notified when a parameter's online or project value changes.
 */
namespace Common.SolmetorParam.DependencyResolvers
{
    public interface IDependencyResolver
    {
        void OnOnlineValueChanged(IParam param);
        void OnProjectValueChanged(IParam param);
    }
}
