/*
 * Input-side IOMaxSizeProperty that supplies the label keyed "Model.NA.Property.InputMaxSize.Name"
 * and passes the size value on.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class InputMaxSizeProperty : IOMaxSizeProperty
    {
        public InputMaxSizeProperty(ISizeValue sizeValue) : base(LanguageManager.This.UI[
                nameof(UIMessageCode.Model) + "." + nameof(NA) + "." + nameof(UIMessageCode.Property) + "." +
                nameof(NA.InputMaxSize) + "." + nameof(UIMessageCode.Name)],
            sizeValue)
        {
        }
    }
}
