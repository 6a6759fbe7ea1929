/*
 * Scan result contract for an NA that exposes its scanned IO list, its communication bus and a
 * settable selection flag, with property change notification.
 */
using IOGuide2.Core.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IOGuide2.Models
{
    /// <summary>
    /// NA情報インタフェース。
    /// </summary>
    public interface INAScanItem : IScanItem, INotifyPropertyChanged
    {
        /// <summary>
        /// スキャン済みIO一覧。
        /// </summary>
        ObservableCollection<IOScanItem> IOList { get; }

        /// <summary>
        /// 通信バス情報。
        /// </summary>
        IModbusCommBus CommBus { get; }

        bool IsSelected { get; set; }
    }
}
