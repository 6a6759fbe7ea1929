using System.Configuration;

namespace IOGuide2.Properties
{
    /// <summary>
    /// User settings of the specification viewer process.
    /// </summary>
    internal sealed class SpecificationSettings : ApplicationSettingsBase
    {
        public static SpecificationSettings Default { get; } = (SpecificationSettings)Synchronized(new SpecificationSettings());

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get => (bool)this[nameof(UpgradeRequired)]; set => this[nameof(UpgradeRequired)] = value; }

        [UserScopedSetting, DefaultSettingValue("1024")]
        public double WindowWidth { get => (double)this[nameof(WindowWidth)]; set => this[nameof(WindowWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("768")]
        public double WindowHeight { get => (double)this[nameof(WindowHeight)]; set => this[nameof(WindowHeight)] = value; }
    }

    /// <summary>
    /// User settings of the user-manual viewer process.
    /// </summary>
    internal sealed class UserManualSettings : ApplicationSettingsBase
    {
        public static UserManualSettings Default { get; } = (UserManualSettings)Synchronized(new UserManualSettings());

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get => (bool)this[nameof(UpgradeRequired)]; set => this[nameof(UpgradeRequired)] = value; }

        [UserScopedSetting, DefaultSettingValue("1024")]
        public double WindowWidth { get => (double)this[nameof(WindowWidth)]; set => this[nameof(WindowWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("768")]
        public double WindowHeight { get => (double)this[nameof(WindowHeight)]; set => this[nameof(WindowHeight)] = value; }
    }
}
