/*
 * Test-only stand-ins for the WPF types that 013's converters and serial-setting view model name, since Mono has no
 * WPF.
 */
namespace System.Windows
{
    public enum ResizeMode { NoResize }
    public enum WindowStyle { ToolWindow }
    public enum SizeToContent { Manual }
}

namespace System.Windows.Data
{
    public interface IValueConverter { }
    public interface IMultiValueConverter { }
}
