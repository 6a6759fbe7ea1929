/*
 * Content control that carries an ISolmetorModel for status tooltips. Its subclasses share this Model
 * property and differ only in the type-keyed default style that lays it out.
 */
using IOGuide2.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public class ModelStatusToolTip : ContentControl
    {
        /// <summary>
        /// Null until set or bound.
        /// </summary>
        public static readonly DependencyProperty ModelProperty
          = DependencyProperty.Register(nameof(Model), typeof(ISolmetorModel), typeof(ModelStatusToolTip), new PropertyMetadata(null));

        public ISolmetorModel Model
        {
            get => (ISolmetorModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        static ModelStatusToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModelStatusToolTip), new FrameworkPropertyMetadata(typeof(ModelStatusToolTip)));
        }
    }
}
