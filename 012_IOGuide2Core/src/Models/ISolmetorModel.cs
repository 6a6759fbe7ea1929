using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System.ComponentModel;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Plugin Module의 모든 Node(NA, IO)가 구현해야 할 interface
    /// </summary>
    public interface ISolmetorModel
    {
        /// <summary>
        /// CPU Name (ex CPU0, CPU1...)
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Platform 또는 Distributor 구분을 위한, UI상 표현 Name (ex IO Distributor 1...)
        /// </summary>
        string DisplayName { get; }

        string Description { get; set; }

        /// <summary>
        /// Solution Explorer에서 선택된 상태
        /// </summary>
        bool IsSelected { get; set; }
    }
}
