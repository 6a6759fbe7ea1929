/*
 * Window size settings for viewer processes. The abstract base declares the properties once, and
 * each sealed subclass is a separate settings class with its own synchronized shared instance. The
 * specification viewer and the user manual viewer therefore save their sizes apart, each
 * defaulting to 1024 by 768.
 */
using System.Configuration;

namespace IOGuide2.Properties
{
    /// <summary>
    /// User settings of a viewer process (its window size), kept per viewer class.
    /// </summary>
    internal abstract class ViewerSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get => (bool)this[nameof(UpgradeRequired)]; set => this[nameof(UpgradeRequired)] = value; }

        [UserScopedSetting, DefaultSettingValue("1024")]
        public double WindowWidth { get => (double)this[nameof(WindowWidth)]; set => this[nameof(WindowWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("768")]
        public double WindowHeight { get => (double)this[nameof(WindowHeight)]; set => this[nameof(WindowHeight)] = value; }
    }

    /// <summary>
    /// Adding another viewer only needs another subclass like this one, with its own Default.
    /// </summary>
    internal sealed class SpecificationSettings : ViewerSettings
    {
        public static SpecificationSettings Default { get; } = (SpecificationSettings)Synchronized(new SpecificationSettings());
    }

    internal sealed class UserManualSettings : ViewerSettings
    {
        public static UserManualSettings Default { get; } = (UserManualSettings)Synchronized(new UserManualSettings());
    }
}
