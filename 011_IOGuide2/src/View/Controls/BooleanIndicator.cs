/*
 * Lookless control that shows a true/false state with an optional header text. Its look comes
 * entirely from the theme style keyed to its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public class BooleanIndicator : Control
    {
        /// <summary>
        /// Value defaults to false and Header defaults to null until they are set or bound.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
          = DependencyProperty.Register(nameof(Value), typeof(bool), typeof(BooleanIndicator), new PropertyMetadata(false));
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(BooleanIndicator),
            new PropertyMetadata(null));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so WPF applies this control's own theme style
        /// rather than the plain Control one.
        /// </summary>
        static BooleanIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BooleanIndicator), new FrameworkPropertyMetadata(typeof(BooleanIndicator)));
        }
    }
}
