/*
 * Message codes for connection, monitoring, synchronization, parameter and process image transfer,
 * and IP address changes. Each pairs MessageLevel.Info or Error with an index counted separately
 * per level.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// CommManager에서 사용하는 Message Code
    /// </summary>
    public enum CommManagerCode : uint
    {
        //Infomation
        Connected = (uint)MessageLevel.Info | 0x0000U,
        MonitoringStart = (uint)MessageLevel.Info | 0x0001U,
        MonitoringStop = (uint)MessageLevel.Info | 0x0002U,
        SynchronizationStart = (uint)MessageLevel.Info | 0x0003U,
        SynchronizationStop = (uint)MessageLevel.Info | 0x0004U,
        ParameterUpload = (uint)MessageLevel.Info | 0x0005U,
        ParameterDownload = (uint)MessageLevel.Info | 0x0006U,
        ParameterCopyOnlineValue = (uint)MessageLevel.Info | 0x0007U,
        ProcessImageUpload = (uint)MessageLevel.Info | 0x0008U,
        ProcessImageDownload = (uint)MessageLevel.Info | 0x0009U,
        ProcessImageCopyOnlineValue = (uint)MessageLevel.Info | 0x000AU,
        /// <summary>
        /// Info | 0x0B gives 0x1000000B.
        /// </summary>
        IPAddressChanged = (uint)MessageLevel.Info | 0x000BU,

        //Error
        Disconnected = (uint)MessageLevel.Error | 0x0000U,
        RecvTimeout = (uint)MessageLevel.Error | 0x0001U,
        SendTimeout = (uint)MessageLevel.Error | 0x0002U,
        ReadFailed = (uint)MessageLevel.Error | 0x0003U,
        WriteFailed = (uint)MessageLevel.Error | 0x0004U,
        CommunicationAborted = (uint)MessageLevel.Error | 0x0005U,
        ParameterUploadFailed = (uint)MessageLevel.Error | 0x0006U,
        ParameterDownloadFailed = (uint)MessageLevel.Error | 0x0007U,
        ProcessImageUploadFailed = (uint)MessageLevel.Error | 0x0008U,
        ProcessImageDownloadFailed = (uint)MessageLevel.Error | 0x0009U,
        ParameterCopyOnlineValueFailed = (uint)MessageLevel.Error | 0x000AU,
        ProcessImageCopyOnlineValueFailed = (uint)MessageLevel.Error | 0x000BU,
        ParameterSynchronizeFailed = (uint)MessageLevel.Error | 0x000CU,
        NoAvailableNetworkAdapter = (uint)MessageLevel.Error | 0x000DU,
        /// <summary>
        /// Error indexes run from 0x00 to 0x0E without gaps, so the next error code would take
        /// 0x0F.
        /// </summary>
        IPAddressChangeFailed = (uint)MessageLevel.Error | 0x000EU,
    }
}
