/*
 * Typed base for resolvers. The untyped IDependencyResolver calls are forwarded to the typed
 * abstract handlers only when the changed param is a T; other params are ignored with no error.
 */
namespace Common.SolmetorParam.DependencyResolvers
{
    public abstract class DependencyResolver<T> : IDependencyResolver where T : IParam
    {
        public abstract void OnOnlineValueChanged(T param);
        public abstract void OnProjectValueChanged(T param);

        void IDependencyResolver.OnOnlineValueChanged(IParam param)
        {
            if (param is T p) OnOnlineValueChanged(p);
        }

        void IDependencyResolver.OnProjectValueChanged(IParam param)
        {
            if (param is T p) OnProjectValueChanged(p);
        }
    }
}
