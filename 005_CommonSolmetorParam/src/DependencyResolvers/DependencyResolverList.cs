/*
 * A plain list of resolvers; Param exposes one per parameter as DependencyResolvers.
 */
using System.Collections.Generic;

namespace Common.SolmetorParam.DependencyResolvers
{
    public class DependencyResolverList : List<IDependencyResolver>
    {
    }
}
