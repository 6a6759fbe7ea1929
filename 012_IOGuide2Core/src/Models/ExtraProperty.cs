/*
 * Wraps a caller-supplied name and value as a string property that cannot be edited.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models;

public class ExtraProperty : StringSpecParam
{
    public ExtraProperty(string name, string value) : base(name, value)
    {
        IsEditable = false;
    }
}
