/*
 * Gives the configuration tree grid its shape: the Settings root lists its properties, each
 * parameter lists its own children, and any other object is a leaf because null is returned.
 */
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Models;
using System.Collections;

namespace IOGuide2.Models
{
    public class ConfigurationTreeModel : TreeModel<Settings>
    {
        public ConfigurationTreeModel(Settings settings) : base(settings) { }

        public override IEnumerable GetChildren(object parent)
        {
            if (parent is Settings settings)
                return settings.Properties;

            if (parent is IParam param)
                return param.Children;

            return null;
        }
    }
}
