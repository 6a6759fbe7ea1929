using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    /// <summary>
    /// A text box with a button inside its right edge; its look comes from Themes/Generic.xaml.
    /// </summary>
    public class ButtonTextBox : TextBox
    {
        public static readonly DependencyProperty ButtonPaddingProperty
            = DependencyProperty.Register(nameof(ButtonPadding), typeof(Thickness), typeof(ButtonTextBox));

        public Thickness ButtonPadding
        {
            get => (Thickness)GetValue(ButtonPaddingProperty);
            set => SetValue(ButtonPaddingProperty, value);
        }

        static ButtonTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonTextBox), new FrameworkPropertyMetadata(typeof(ButtonTextBox)));
        }
    }
}
