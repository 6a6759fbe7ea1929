/*
 * Holds the keys of the vector icon resources as string constants, from NewIcon through
 * OverwriteIcon, with each value spelled exactly like its field name. Using a field instead of
 * typing the text lets the compiler reject a misspelt key, but a key with no matching resource
 * entry still only shows up at run time. Because the fields are const, the values can also appear
 * in switch cases and attribute arguments.
 */
namespace IOGuide2.Assets
{
    /// <summary>
    /// 画像リソースのキー定義クラス。
    /// </summary>
    /// <remarks>
    /// [KEY.NAME]の書式でリソース定義すること.
    /// ※ STATIC IMAGE が含まれるリソースファイル名は「ImageKeys」クラスで定義する
    /// </remarks>
    internal static class IconKeys
    {
        /// <summary>
        /// ベクターアイコン。
        /// </summary>
        public const string NewIcon = "NewIcon";
        /// <summary>
        /// When adding a key, keep its value identical to its field name. Field names within one
        /// class are unique, so following this rule also keeps every key string unique.
        /// </summary>
        public const string OpenIcon = "OpenIcon";
        public const string SaveIcon = "SaveIcon";
        public const string SaveAsIcon = "SaveAsIcon";
        /// <summary>
        /// SaveAllIcon and SaveAllOnlineIcon are separate keys. The suffix is part of the lookup
        /// text, so one cannot stand in for the other.
        /// </summary>
        public const string SaveAllIcon = "SaveAllIcon";
        public const string SaveAllOnlineIcon = "SaveAllOnlineIcon";
        public const string CopyIcon = "CopyIcon";
        public const string PasteIcon = "PasteIcon";
        public const string AboutIcon = "AboutIcon";
        public const string UserManualIcon = "UserManualIcon";
        public const string UpdateHistoryIcon = "UpdateHistoryIcon";
        public const string MoveUpIcon = "MoveUpIcon";
        public const string MoveDownIcon = "MoveDownIcon";
        /// <summary>
        /// AddIOIcon, AddNAIcon and the plain AddIcon further down are three different keys, and
        /// choosing the wrong one still compiles.
        /// </summary>
        public const string AddIOIcon = "AddIOIcon";
        public const string AddNAIcon = "AddNAIcon";
        public const string DeleteIcon = "DeleteIcon";
        public const string AutoScanIcon = "AutoScanIcon";
        public const string DownloadIcon = "DownloadIcon";
        public const string UploadIcon = "UploadIcon";
        public const string CloseIcon = "CloseIcon";
        public const string NAIcon = "NAIcon";
        public const string IOExpansionSlotIcon = "IOExpansionSlotIcon";
        public const string ProjectIcon = "ProjectIcon";
        public const string InquiryIcon = "InquiryIcon";
        public const string InquiryNAIcon = "InquiryNAIcon";
        public const string InquiryProjectIcon = "InquiryProjectIcon";
        public const string DocumentationIcon = "DocumentationIcon";
        public const string SettingsIcon = "SettingsIcon";
        public const string RenameIcon = "RenameIcon";
        /// <summary>
        /// The Log* keys are distinct from ErrorIcon, WarningIcon, CautionIcon, StatusErrorIcon and
        /// InformationIcon below. Swapping a log key for a status key changes which resource is
        /// looked up.
        /// </summary>
        public const string LogInfoIcon = "LogInfoIcon";
        public const string LogErrorIcon = "LogErrorIcon";
        public const string LogWarningIcon = "LogWarningIcon";
        public const string LogClearIcon = "LogClearIcon";
        public const string SearchIcon = "SearchIcon";
        public const string CaseSensitiveIcon = "CaseSensitiveIcon";
        public const string RemoveIcon = "RemoveIcon";
        public const string PropertyIcon = "PropertyIcon";
        public const string SpecificationIcon = "SpecificationIcon";
        /// <summary>
        /// FolderIcon, OpenFolderIcon, OpenFolderInFileExplorerIcon and OpenLogFolderIcon share
        /// parts of their text. Match the whole string when picking one.
        /// </summary>
        public const string FolderIcon = "FolderIcon";
        public const string OpenFolderIcon = "OpenFolderIcon";
        public const string TagIcon = "TagIcon";
        public const string OnlineTagIcon = "OnlineTagIcon";
        public const string BackIcon = "BackIcon";
        public const string ForwardIcon = "ForwardIcon";
        public const string RefreshIcon = "RefreshIcon";
        public const string HomeIcon = "HomeIcon";
        public const string OfflineIcon = "OfflineIcon";
        public const string InputIcon = "InputIcon";
        public const string OutputIcon = "OutputIcon";
        public const string RunningIcon = "RunningIcon";
        public const string NotRunningIcon = "NotRunningIcon";
        public const string CheckIcon = "CheckIcon";
        public const string ErrorIcon = "ErrorIcon";
        public const string WarningIcon = "WarningIcon";
        /// <summary>
        /// MonitorIcon is a separate key from the MonitoringIcon group that starts a few entries
        /// below.
        /// </summary>
        public const string MonitorIcon = "MonitorIcon";
        public const string LANIcon = "LANIcon";
        public const string USBIcon = "USBIcon";
        public const string SerialIcon = "SerialIcon";
        public const string UnknownIcon = "UnknownIcon";
        public const string ResetIcon = "ResetIcon";
        public const string OnlineComparisonIcon = "OnlineComparisonIcon";
        public const string ValidationCheckIcon = "ValidationCheckIcon";
        /// <summary>
        /// The Start and Stop entries here, and the synchronization pair below, are separate keys.
        /// Showing a running image and a stopped image therefore takes two constants, one per
        /// image.
        /// </summary>
        public const string MonitoringStartIcon = "MonitoringStartIcon";
        public const string MonitoringStopIcon = "MonitoringStopIcon";
        public const string MonitoringIcon = "MonitoringIcon";
        public const string MonitoringReadyIcon = "MonitoringReadyIcon";
        public const string MonitoringParameterIcon = "MonitoringParameterIcon";
        public const string SynchronizationStartIcon = "SynchronizationStartIcon";
        public const string SynchronizationStopIcon = "SynchronizationStopIcon";
        public const string CopyOnlineValueIcon = "CopyOnlineValueIcon";
        public const string PDFIcon = "PDFIcon";
        public const string ExcelIcon = "ExcelIcon";
        public const string ExpandAllIcon = "ExpandAllIcon";
        public const string CollapseAllIcon = "CollapseAllIcon";
        public const string CautionIcon = "CautionIcon";
        public const string StatusErrorIcon = "StatusErrorIcon";
        public const string LogIcon = "LogIcon";
        public const string ImageIcon = "ImageIcon";
        public const string HomepageIcon = "HomepageIcon";
        public const string ParameterIcon = "ParameterIcon";
        public const string NAExplorerIcon = "NAExplorerIcon";
        public const string IOExplorerIcon = "IOExplorerIcon";
        public const string AddressMapIcon = "AddressMapIcon";
        public const string ProcessImageIcon = "ProcessImageIcon";
        public const string ProjectExplorerIcon = "ProjectExplorerIcon";
        public const string PendingPropertyIcon = "PendingPropertyIcon";
        public const string ToolIcon = "ToolIcon";
        public const string AddIcon = "AddIcon";
        public const string EditIcon = "EditIcon";
        public const string MinusIcon = "MinusIcon";
        public const string InformationIcon = "InformationIcon";
        public const string TemperatureIcon = "TemperatureIcon";
        public const string SpinnerIcon = "SpinnerIcon";
        public const string AlarmIcon = "AlarmIcon";
        public const string AdjustmentIcon = "AdjustmentIcon";
        /// <summary>
        /// LockIcon/UnlockIcon, ReadIcon/WriteIcon and WriteAllIcon are independent keys, and
        /// nothing in this class links the members of a pair.
        /// </summary>
        public const string LockIcon = "LockIcon";
        public const string UnlockIcon = "UnlockIcon";
        public const string ReadIcon = "ReadIcon";
        public const string WriteIcon = "WriteIcon";
        public const string WriteAllIcon = "WriteAllIcon";
        public const string TuningIcon = "TuningIcon";
        public const string ExecuteIcon = "ExecuteIcon";
        public const string OnlineDocumentIcon = "OnlineDocumentIcon";
        public const string CheckForUpdatesIcon = "CheckForUpdatesIcon";
        public const string OpenFolderInFileExplorerIcon = "OpenFolderInFileExplorerIcon";
        /// <summary>
        /// LoggingIcon, LogIcon and ProcessImageLoggingIcon are three distinct keys despite their
        /// shared stem.
        /// </summary>
        public const string LoggingIcon = "LoggingIcon";
        public const string OpenLogFolderIcon = "OpenLogFolderIcon";
        public const string ProcessImageLoggingIcon = "ProcessImageLoggingIcon";
        public const string SpecialIcon = "SpecialIcon";
        public const string ChangeIPIcon = "ChangeIPIcon";
        public const string StackIcon = "StackIcon";
        public const string OverwriteIcon = "OverwriteIcon";
    }
}
