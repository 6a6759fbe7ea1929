/*
 * A byte parameter that cannot be edited itself but can create an editable copy and report a
 * variable size from its selected entry.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models;

public class IOSizeParam : ByteCommParam
{
    public IOSizeParam(string name, byte defaultValue) : base(name, defaultValue)
    {
        IsEditable = false;
    }

    public ByteSpecParam GetEditableProperty()
    {
        // The copy starts from the project raw value and project enum set, and carries over the
        // name, description and representation.
        ByteSpecParam p = new ByteSpecParam(Name, ProjectRawValue) { IsEditable = true, EnumSet = ProjectEnumSet, Description = Description };
        p.Representation = Representation;

        return p;
    }

    public byte GetVariableSize()
    {
        // Returns 0 when no project enum entry is selected.
        return ProjectEnumEntry?.VariableSize ?? default;
    }
}
