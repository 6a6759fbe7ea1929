using IOGuide2.Core.Models;
using System.Threading.Tasks;

namespace IOGuide2.Core.Services
{
    /// <summary>
    /// 네트워크를 이용한 통신 서비스와 연동을 위한 Service interface
    /// </summary>
    public interface ICommService
    {
        /// <summary>
        /// Firmware 업데이트 중 Diag Value 정보
        /// </summary>
        ushort DiagValue { get; }

        ModbusDiagCommInfo DiagCommInfo { get; }

        Task ReleaseCommPortAsync(IModbusCommBus commBus);
    }
}
