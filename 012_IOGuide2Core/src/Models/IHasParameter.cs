/*
 * Enumerates a model's parameters; IComponent and ISolmetorModule both extend this interface.
 */
using Common.SolmetorParam;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    public interface IHasParameter
    {
        IEnumerable<IParam> GetParameters();
    }
}
