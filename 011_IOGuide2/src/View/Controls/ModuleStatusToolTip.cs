/*
 * A lookless control that carries one module. The static constructor makes its appearance come
 * from a style keyed by ModuleStatusToolTip instead of ContentControl's.
 */
using IOGuide2.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public class ModuleStatusToolTip : ContentControl
    {
        public ISolmetorModule Module
        {
            get => (ISolmetorModule)GetValue(ModuleProperty);
            set => SetValue(ModuleProperty, value);
        }

        /// <summary>
        /// Defaults to null and has no change callback, so setting Module only updates bindings.
        /// </summary>
        public static readonly DependencyProperty ModuleProperty =
            DependencyProperty.Register("Module", typeof(ISolmetorModule), typeof(ModuleStatusToolTip), new PropertyMetadata(null));

        static ModuleStatusToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModuleStatusToolTip), new FrameworkPropertyMetadata(typeof(ModuleStatusToolTip)));
        }
    }
}
