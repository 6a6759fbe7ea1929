/*
 * Defines an integer parameter holding a module's input size, named from the localized resources.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.AppResources;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class InputSizeProperty : IntSpecParam
    {
        /// <summary>
        /// Chains to the single-argument constructor first, then makes the value editable and
        /// bounds it with an IntRangeValidator from minSize to maxSize.
        /// </summary>
        public InputSizeProperty(int inputSize, int minSize, int maxSize)
            : this(inputSize)
        {
            IsEditable = true;
            Validator = new IntRangeValidator(minSize, maxSize);
        }

        /// <summary>
        /// Leaves editability and validation at the base defaults.
        /// </summary>
        public InputSizeProperty(int inputSize) : base(LanguageManager.This.UI["Model.Module.Property.InputSize.Name"], inputSize)
        {
        }
    }
}
