/*
 * Lookless control that shows a temperature and its unit as plain strings. No parsing, conversion
 * or formatting happens here, so the bound text appears exactly as given, laid out by the theme
 * style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public class TemperatureDisplay : Control
    {
        /// <summary>
        /// Unit and Temperature both default to null until they are set or bound.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
          DependencyProperty.Register(nameof(Unit), typeof(string), typeof(TemperatureDisplay), new PropertyMetadata(null));
        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }


        public static readonly DependencyProperty TemperatureProperty
          = DependencyProperty.Register(nameof(Temperature), typeof(string), typeof(TemperatureDisplay), new PropertyMetadata(null));
        public string Temperature
        {
            get => (string)GetValue(TemperatureProperty);
            set => SetValue(TemperatureProperty, value);
        }

        static TemperatureDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TemperatureDisplay), new FrameworkPropertyMetadata(typeof(TemperatureDisplay)));
        }
    }
}
