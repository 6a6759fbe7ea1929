namespace IOGuide2.Extensions
{
    static class VersionExtensions
    {
        public const string VERSION_FORMAT = "v{0}.{1}.{2}.{3}";

        public static string ToFormattedString(this System.Version version)
        {
            if (version != null)
            {
                return string.Format(VERSION_FORMAT, version.Major, version.Minor, version.Build, version.Revision);
            }
            return null;
        }
    }
}
