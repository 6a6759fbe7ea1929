/*
 * Codes for the program's confirmation prompts and stop-communication-first notices, all at
 * warning level.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Questions and notices of the program's AppManager
    /// </summary>
    public enum AppManagerCode : uint
    {
        //Warning
        ConfirmDeleteItem = (uint)MessageLevel.Warning | 0x0000U,
        /// <summary>
        /// Each code ORs MessageLevel.Warning with a running number. The numbers run from 0x0000 to
        /// 0x000F without gaps, and reusing one would give two members the same value.
        /// </summary>
        ConfirmSaveProject = (uint)MessageLevel.Warning | 0x0001U,
        ConfirmTerminateApp = (uint)MessageLevel.Warning | 0x0002U,
        ConfirmStopMonitoring = (uint)MessageLevel.Warning | 0x0003U,
        ConfirmStopSynchronization = (uint)MessageLevel.Warning | 0x0004U,
        ConfirmResetParameterValue = (uint)MessageLevel.Warning | 0x0005U,
        ConfirmResetProcessImageValue = (uint)MessageLevel.Warning | 0x0006U,
        ConfirmResetToDefault = (uint)MessageLevel.Warning | 0x0007U,
        ConfirmCloseWithoutSaving = (uint)MessageLevel.Warning | 0x0008U,
        ConfirmFirmwareVersionChange = (uint)MessageLevel.Warning | 0x0009U,
        ConfirmChangeIPAddress = (uint)MessageLevel.Warning | 0x000AU,
        ConfirmConfigError = (uint)MessageLevel.Warning | 0x000BU,
        ConfirmOverwriteProject = (uint)MessageLevel.Warning | 0x000CU,
        ConfirmOverwriteNA = (uint)MessageLevel.Warning | 0x000DU,
        StopCommunicationToTerminate = (uint)MessageLevel.Warning | 0x000EU,
        StopCommunicationToCheckForUpdates = (uint)MessageLevel.Warning | 0x000FU,
    }
}
