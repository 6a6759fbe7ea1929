/*
 * String parameter showing a module's model name under the localized "Common.Text.ModelName"
 * label.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class ModelNameProperty : StringSpecParam
    {
        public ModelNameProperty(ISolmetorModule module) : base(LanguageManager.This.UI["Common.Text.ModelName"],
            module.ModelName)
        {
        }
    }
}
