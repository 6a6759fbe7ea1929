/*
 * String constants that name the image resources used across the application, so every part of the
 * code uses the same spelling for each name.
 */
using IOGuide2.Properties;

namespace IOGuide2.Utilities
{
    static class ImageResourceUtility
    {
        /// <summary>
        /// Each value spells out exactly its own field name. If a value is changed, any use that
        /// relies on it must change with it.
        /// </summary>
        public const string USBIcon = "USBIcon";
        public const string LANIcon = "LANIcon";
        public const string SerialIcon = "SerialIcon";
        public const string MonitorIcon = "MonitorIcon";
        public const string UnknownIcon = "UnknownIcon";
        public const string FolderIcon = "FolderIcon";
        public const string CautionIcon = "CautionIcon";
        public const string LogInfoIcon = "LogInfoIcon";
        public const string LogErrorIcon = "LogErrorIcon";
        public const string LogWarningIcon = "LogWarningIcon";
        public const string TagIcon = "TagIcon";
        public const string InputIcon = "InputIcon";
        public const string OutputIcon = "OutputIcon";
        public const string ProjectIcon = "ProjectIcon";
        public const string ParameterIcon = "ParameterIcon";
        public const string ProcessImageIcon = "ProcessImageIcon";
        /// <summary>
        /// Unlike the other entries, these two names end in Image rather than Icon.
        /// </summary>
        public const string UnknownNAImage = "UnknownNAImage";
        public const string UnknownIOImage = "UnknownIOImage";
        public const string IOExpansionSlotIcon = "IOExpansionSlotIcon";
        public const string MonitoringParameterIcon = "MonitoringParameterIcon";
        public const string RestartPropertyIcon = "RestartPropertyIcon";
    }
}
