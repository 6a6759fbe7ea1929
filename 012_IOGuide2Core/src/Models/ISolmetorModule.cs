using Common.SolmetorParam;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// NA, IO가 공통으로 구현해야 할 interface
    /// </summary>
    public interface ISolmetorModule : ISolmetorModel, IValidatable, IHasParameter, ILocalizable
    {
        /// <summary>
        /// 제품 Model Name (ex sMAX-C100...)
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// 제품 Device ID
        /// </summary>
        ushort DeviceID { get; }

        /// <summary>
        /// 제품 Series
        /// </summary>
        string Series { get; }

        /// <summary>
        /// 제품 이미지 정보를 반환 한다.
        /// </summary>
        string Image { get; }

        /// <summary>
        /// 제품 주의사항 정보를 반환한다.
        /// </summary>
        string Caution { get; }

        /// <summary>
        /// 제품 호환성 정보를 반환 한다.
        /// </summary>
        CompatibleRevision CompatibleRevision { get; }

        /// <summary>
        /// Firmware Version 정보를 반환한다.
        /// </summary>
        Revision FirmwareVersion { get; }

        ICommPort CommPort { get; }

        string OnlineDocURL { get; set; }

        bool HasOnlineDoc { get; }

        /// <summary>
        /// 제품 Manual 정보를 반환한다.
        /// </summary>
        SpecFileInfo SpecFileInfo { get; set; }

        /// <summary>
        /// Module Size [mm] 를 반환한다.
        /// </summary>
        Dimension ModuleSize { get; }

        /// <summary>
        /// Input image 크기 [byte]를 반환한다.  
        /// </summary>
        int InputLength { get; }

        /// <summary>
        /// Output image 크기 [byte]를 반환한다.
        /// </summary>
        int OutputLength { get; }

        /// <summary>
        /// I/O 소비전력을 반환한다.
        /// </summary>
        int IOPowerDissipation { get; }

        /// <summary>
        /// Module 소비전력을 반환한다.
        /// </summary>
        int CurPowerDissipation { get; }

        /// <summary>
        /// 최대 power supply를 반환한다.
        /// </summary>
        int TotalPowerSupply { get; }

        /// <summary>
        /// 총 power dissipation을 반환한다.
        /// </summary>
        int TotalPowerDissipation { get; }

        /// <summary>
        /// Module Monitoring 상태를 반환한다.
        /// </summary>
        bool IsMonitoring { get; }

        /// <summary>
        /// Module 실시간 Sync 상태를 반환한다.
        /// </summary>
        bool IsSynchronizing { get; }

        /// <summary>
        /// 제품이 통신중인지 반환한다.
        /// </summary>
        bool IsCommunicating { get; }

        /// <summary>
        /// 통신 가능한 상태인지 반환한다.
        /// </summary>
        bool CanCommunicate { get; }

        /// <summary>
        /// DeviceID, ModelName, Series, 호환가능 버전, 최신버전, 과거버전의 정보를 갖는다.
        /// </summary>
        IRepositoryValue RepositoryValue { get; }

        /// <summary>
        /// 주의 사항
        /// </summary>
        CautionProperty CautionProperty { get; }

        /// <summary>
        /// Property Model Name
        /// </summary>
        ModelNameProperty ModelNameProperty { get; }

        /// <summary>
        /// Size
        /// </summary>
        ModuleSizeProperty ModuleSizeProperty { get; }

        /// <summary>
        /// IO Power Dissipation
        /// </summary>
        IOPowerDissipationProperty IOPowerDissipationProperty { get; }

        /// <summary>
        /// Specifications
        /// </summary>
        IList<ISpecParam> Specifications { get; }
        IList<ExtraProperty> ExtraProperties { get; }

        /// <summary>
        /// 내부 요소들을 초기화 한다.
        /// </summary>
        void Init();

        /// <summary>
        /// commPort 정보를 변경한다.
        /// </summary>
        /// <param name="commPort"></param>
        void SetCommPort(ICommPort commPort);

        /// <summary>
        /// Serialize 한다.
        /// </summary>
        /// <returns></returns>
        string Serialize();

        void SetParameterOffline();

        Task ParameterReadAsync(CancellationToken cancelToken);

        Task ParameterWriteAsync(CancellationToken cancelToken);

        Task ParameterCopyOnlineValueAsync(bool isCommunicating, CancellationToken cancelToken);
    }
}
