/*
 * Main menu control that loads its XAML and exposes a bindable command for resetting the layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IOGuide2.View.Menus
{
    public partial class MainMenu : UserControl
    {
        /// <summary>
        /// The registered name must equal the property name for bindings to resolve. Until it is
        /// set, the value is null.
        /// </summary>
        public static readonly DependencyProperty ResetLayoutCommandProperty
          = DependencyProperty.Register("ResetLayoutCommand", typeof(ICommand), typeof(MainMenu));

        public ICommand ResetLayoutCommand
        {
            get => (ICommand)GetValue(ResetLayoutCommandProperty);
            set => SetValue(ResetLayoutCommandProperty, value);
        }

        public MainMenu()
        {
            InitializeComponent();
        }
    }
}
