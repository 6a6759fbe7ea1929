/*
 * Window-like surface a dialog view exposes, so a service can set its data context, size and
 * owner. The service can then show it modeless through Show or modal through ShowDialog, which
 * returns a nullable result.
 */
using System.Windows;

namespace IOGuide2.Core.Services
{
    /// <summary>
    /// 각 UI 계층에서 구현해야 하는 Dialog interface
    /// </summary>
    public interface IDialog
    {
        object DataContext { get; set; }
        bool? DialogResult { get; set; }
        bool Topmost { get; set; }
        double Width { get; set; }
        double Height { get; set; }

        void Show();

        bool? ShowDialog();

        bool Activate();

        void Close();

        Window Owner { get; set; }
    }
}
