/*
 * Checks a value and carries a localizable, editable description.
 */
using Common.SolmetorParam.Localizes;

namespace Common.SolmetorParam.Validators
{
    public interface IValidator : ILocalizable
    {
        string Description { get; set; }

        bool Validate(object value);
    }
}
