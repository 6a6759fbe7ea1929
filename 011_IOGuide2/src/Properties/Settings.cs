/*
 * Stores per-user preferences of the main program through the .NET settings system: window and
 * dialog sizes, a list column width, and the choices and serial line values of the automatic scan.
 * Every property reads and writes the base class indexer under its own name. The stored value
 * comes back boxed as the property type, and the cast unboxes it. Each default is a string that
 * the settings system converts to the property type when no saved value exists; after a value is
 * saved, that value is returned instead.
 */
using System.Configuration;

namespace IOGuide2.Properties
{
    /// <summary>
    /// User settings of the main program: window and dialog sizes, auto-scan choices.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Single shared instance. Synchronized wraps it so that reads and writes from several
        /// threads go through a lock on the settings object.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Defaults to True when no saved value exists; this class only stores the flag and never
        /// changes it itself.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get => (bool)this[nameof(UpgradeRequired)]; set => this[nameof(UpgradeRequired)] = value; }

        /// <summary>
        /// Sizes are doubles. The main window defaults to 1280 by 800 until a size is saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1280")]
        public double WindowWidth { get => (double)this[nameof(WindowWidth)]; set => this[nameof(WindowWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public double WindowHeight { get => (double)this[nameof(WindowHeight)]; set => this[nameof(WindowHeight)] = value; }

        /// <summary>
        /// Each dialog has a width and height pair built on the same pattern, so adding a dialog
        /// means adding both properties, each with its own default string.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("480")]
        public double AboutViewWidth { get => (double)this[nameof(AboutViewWidth)]; set => this[nameof(AboutViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("360")]
        public double AboutViewHeight { get => (double)this[nameof(AboutViewHeight)]; set => this[nameof(AboutViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("900")]
        public double AddIOViewWidth { get => (double)this[nameof(AddIOViewWidth)]; set => this[nameof(AddIOViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double AddIOViewHeight { get => (double)this[nameof(AddIOViewHeight)]; set => this[nameof(AddIOViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public double AddNAViewWidth { get => (double)this[nameof(AddNAViewWidth)]; set => this[nameof(AddNAViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double AddNAViewHeight { get => (double)this[nameof(AddNAViewHeight)]; set => this[nameof(AddNAViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("900")]
        public double AutoScanViewWidth { get => (double)this[nameof(AutoScanViewWidth)]; set => this[nameof(AutoScanViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double AutoScanViewHeight { get => (double)this[nameof(AutoScanViewHeight)]; set => this[nameof(AutoScanViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double InquiryViewWidth { get => (double)this[nameof(InquiryViewWidth)]; set => this[nameof(InquiryViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("450")]
        public double InquiryViewHeight { get => (double)this[nameof(InquiryViewHeight)]; set => this[nameof(InquiryViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("900")]
        public double OnlineComparisonViewWidth { get => (double)this[nameof(OnlineComparisonViewWidth)]; set => this[nameof(OnlineComparisonViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double OnlineComparisonViewHeight { get => (double)this[nameof(OnlineComparisonViewHeight)]; set => this[nameof(OnlineComparisonViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public double SettingsViewWidth { get => (double)this[nameof(SettingsViewWidth)]; set => this[nameof(SettingsViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double SettingsViewHeight { get => (double)this[nameof(SettingsViewHeight)]; set => this[nameof(SettingsViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("700")]
        public double StackTraceViewWidth { get => (double)this[nameof(StackTraceViewWidth)]; set => this[nameof(StackTraceViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("450")]
        public double StackTraceViewHeight { get => (double)this[nameof(StackTraceViewHeight)]; set => this[nameof(StackTraceViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("1000")]
        public double TempControllerComponentViewWidth { get => (double)this[nameof(TempControllerComponentViewWidth)]; set => this[nameof(TempControllerComponentViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("700")]
        public double TempControllerComponentViewHeight { get => (double)this[nameof(TempControllerComponentViewHeight)]; set => this[nameof(TempControllerComponentViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("700")]
        public double UpdateConfirmViewWidth { get => (double)this[nameof(UpdateConfirmViewWidth)]; set => this[nameof(UpdateConfirmViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("500")]
        public double UpdateConfirmViewHeight { get => (double)this[nameof(UpdateConfirmViewHeight)]; set => this[nameof(UpdateConfirmViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("900")]
        public double UpdateHistoryViewWidth { get => (double)this[nameof(UpdateHistoryViewWidth)]; set => this[nameof(UpdateHistoryViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double UpdateHistoryViewHeight { get => (double)this[nameof(UpdateHistoryViewHeight)]; set => this[nameof(UpdateHistoryViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public double ValidationCheckViewWidth { get => (double)this[nameof(ValidationCheckViewWidth)]; set => this[nameof(ValidationCheckViewWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("500")]
        public double ValidationCheckViewHeight { get => (double)this[nameof(ValidationCheckViewHeight)]; set => this[nameof(ValidationCheckViewHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double ManageExternalToolWidth { get => (double)this[nameof(ManageExternalToolWidth)]; set => this[nameof(ManageExternalToolWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("400")]
        public double ManageExternalToolHeight { get => (double)this[nameof(ManageExternalToolHeight)]; set => this[nameof(ManageExternalToolHeight)] = value; }

        /// <summary>
        /// The GridLength type converter parses the default 200 as a fixed length of 200, not Auto
        /// or a star share.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("200")]
        public global::System.Windows.GridLength UpdateHistoryViewListWidth { get => (global::System.Windows.GridLength)this[nameof(UpdateHistoryViewListWidth)]; set => this[nameof(UpdateHistoryViewListWidth)] = value; }

        /// <summary>
        /// The default is parsed from the enum member name, so renaming OverwriteProject would
        /// leave this default string unparseable.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("OverwriteProject")]
        public global::IOGuide2.Models.ScanApplyOption AutoScanApplyOption { get => (global::IOGuide2.Models.ScanApplyOption)this[nameof(AutoScanApplyOption)]; set => this[nameof(AutoScanApplyOption)] = value; }

        /// <summary>
        /// The flags default holds only TCP (1). A default with both bits would be written as "TCP,
        /// Serial", which the enum converter parses to 3.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("TCP")]
        public global::IOGuide2.Models.ScanOptions AutoScanOptions { get => (global::IOGuide2.Models.ScanOptions)this[nameof(AutoScanOptions)]; set => this[nameof(AutoScanOptions)] = value; }

        /// <summary>
        /// These are flags too: Parameter is 1 and ProcessImage is 2, so both together are 3.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Parameter")]
        public global::IOGuide2.Models.ValueScope AutoScanCopyOptions { get => (global::IOGuide2.Models.ValueScope)this[nameof(AutoScanCopyOptions)]; set => this[nameof(AutoScanCopyOptions)] = value; }

        /// <summary>
        /// Node address bounds are bytes, so any saved value lies in 0 to 255. The defaults span 1
        /// to 32, and nothing here keeps the minimum below the maximum.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public byte AutoScanMinNodeAddress { get => (byte)this[nameof(AutoScanMinNodeAddress)]; set => this[nameof(AutoScanMinNodeAddress)] = value; }

        [UserScopedSetting, DefaultSettingValue("32")]
        public byte AutoScanMaxNodeAddress { get => (byte)this[nameof(AutoScanMaxNodeAddress)]; set => this[nameof(AutoScanMaxNodeAddress)] = value; }

        /// <summary>
        /// The baud rate is stored as a plain int with a default of 115200; no range is enforced
        /// here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("115200")]
        public int AutoScanBaudRate { get => (int)this[nameof(AutoScanBaudRate)]; set => this[nameof(AutoScanBaudRate)] = value; }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int AutoScanDataBits { get => (int)this[nameof(AutoScanDataBits)]; set => this[nameof(AutoScanDataBits)] = value; }

        /// <summary>
        /// Parity and StopBits use the System.IO.Ports enums, so their defaults are the member
        /// names None and One. Together with 8 data bits and 115200 baud, these form the default
        /// serial line.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("None")]
        public global::System.IO.Ports.Parity AutoScanParity { get => (global::System.IO.Ports.Parity)this[nameof(AutoScanParity)]; set => this[nameof(AutoScanParity)] = value; }

        [UserScopedSetting, DefaultSettingValue("One")]
        public global::System.IO.Ports.StopBits AutoScanStopBits { get => (global::System.IO.Ports.StopBits)this[nameof(AutoScanStopBits)]; set => this[nameof(AutoScanStopBits)] = value; }

        /// <summary>
        /// Defaults to True. Like every setting here, each get reads the current value from the
        /// settings store.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ParameterCompare { get => (bool)this[nameof(ParameterCompare)]; set => this[nameof(ParameterCompare)] = value; }
    }
}
