/*
 * Supplies application-wide constants and a table of release notes keyed by version, each with a
 * date and a resource text. On first use of the class, the static constructor checks that table
 * and throws if the table's latest version differs from the running assembly's version.
 */
namespace IOGuide2
{
    public static class AppData
    {
        public static string Vendor { get; } = "Evnedor";

        public static string HomepageURL { get; } = "https://evnedor.example/";

        public static AutoUpdater.Common.Model.ReleaseNotes ReleaseNotes { get; } = new()
        {
            { "2.0.0.0", "2025-10-31", Properties.Resources.v2_0_0_0 },
            { "2.0.1.0", "2025-11-11", Properties.Resources.v2_0_1_0 },
            { "2.0.2.0", "2025-11-14", Properties.Resources.v2_0_2_0 },
            { "2.0.3.0", "2025-11-27", Properties.Resources.v2_0_3_0 },
            { "2.0.4.0", "2025-12-15", Properties.Resources.v2_0_4_0 },
            { "2.0.5.0", "2026-01-14", Properties.Resources.v2_0_5_0 },
            { "2.0.5.1", "2026-01-19", Properties.Resources.v2_0_5_1 },
            { "2.0.6.0", "2026-02-04", Properties.Resources.v2_0_6_0 },
            { "2.0.6.1", "2026-02-26", Properties.Resources.v2_0_6_1 },
            { "2.0.6.2", "2026-03-04", Properties.Resources.v2_0_6_2 },
            { "2.0.7.0", "2026-03-20", Properties.Resources.v2_0_7_0 },
            { "2.0.7.1", "2026-04-03", Properties.Resources.v2_0_7_1 },
        };

        static AppData()
        {
            Validate();
        }

        private static void Validate()
        {
            // Runs the table's own check before the version comparison below.
            ReleaseNotes.Validate();

            // Adding a release means adding its entry here as well. Otherwise this comparison
            // fails, and because it runs in the static constructor, every later access to AppData
            // raises a TypeInitializationException.
            if (typeof(AppData).Assembly.GetName().Version != ReleaseNotes.LatestVersion)
            {
                throw new System.Exception($"The latest release note version does not match the application's version.");
            }
        }
    }
}
