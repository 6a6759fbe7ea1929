/*
 * Base for properties holding an ISizeValue under a given name, with Length fixed at 0.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models;

public abstract class IOMaxSizeProperty : SpecParam<ISizeValue>
{
    public override int Length => 0;

    public IOMaxSizeProperty(string name, ISizeValue sizeValue) : base(name, sizeValue)
    {
    }
}
