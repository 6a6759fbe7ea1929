/*
 * Editor for four serial line settings. Each one is a dependency property that binds two-way by
 * default, so a binding written without a Mode still pushes the user's edits back to the bound
 * source.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public partial class SerialSettingControl : UserControl
    {
        /// <summary>
        /// BaudRate and DataBits both default to 0. No range check is made here, so any int is
        /// stored as given. For example, binding BaudRate to a source value of 115200 shows 115200,
        /// and a change made in the control writes straight back to that source.
        /// </summary>
        public static readonly DependencyProperty BaudRateProperty
            = DependencyProperty.Register(nameof(BaudRate), typeof(int), typeof(SerialSettingControl),
                new FrameworkPropertyMetadata(0) { BindsTwoWayByDefault = true });

        public int BaudRate
        {
            get => (int)GetValue(BaudRateProperty);
            set => SetValue(BaudRateProperty, value);
        }

        public static readonly DependencyProperty DataBitsProperty
            = DependencyProperty.Register(nameof(DataBits), typeof(int), typeof(SerialSettingControl),
                new FrameworkPropertyMetadata(0) { BindsTwoWayByDefault = true });

        public int DataBits
        {
            get => (int)GetValue(DataBitsProperty);
            set => SetValue(DataBitsProperty, value);
        }

        /// <summary>
        /// Typed as the System.IO.Ports enums, so the values match what a SerialPort takes. The
        /// defaults are Parity.None and StopBits.One.
        /// </summary>
        public static readonly DependencyProperty ParityProperty
            = DependencyProperty.Register(nameof(Parity), typeof(Parity), typeof(SerialSettingControl),
                new FrameworkPropertyMetadata(Parity.None) { BindsTwoWayByDefault = true });

        public Parity Parity
        {
            get => (Parity)GetValue(ParityProperty);
            set => SetValue(ParityProperty, value);
        }

        public static readonly DependencyProperty StopBitsProperty
            = DependencyProperty.Register(nameof(StopBits), typeof(StopBits), typeof(SerialSettingControl),
                new FrameworkPropertyMetadata(StopBits.One) { BindsTwoWayByDefault = true });

        public StopBits StopBits
        {
            get => (StopBits)GetValue(StopBitsProperty);
            set => SetValue(StopBitsProperty, value);
        }

        public SerialSettingControl()
        {
            InitializeComponent();
        }
    }
}
