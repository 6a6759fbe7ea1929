/*
 * Output-side IOMaxSizeProperty that supplies the label keyed
 * "Model.NA.Property.OutputMaxSize.Name" and passes the size value on.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class OutputMaxSizeProperty : IOMaxSizeProperty
    {
        public OutputMaxSizeProperty(ISizeValue sizeValue) : base(LanguageManager.This.UI[
                nameof(UIMessageCode.Model) + "." + nameof(NA) + "." + nameof(UIMessageCode.Property) + "." +
                nameof(NA.OutputMaxSize) + "." + nameof(UIMessageCode.Name)],
            sizeValue)
        {
        }
    }
}
