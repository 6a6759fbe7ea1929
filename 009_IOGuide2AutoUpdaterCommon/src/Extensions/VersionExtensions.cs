/*
 * Turns a Version into a v-prefixed display string, using a semantic form for app updates and the
 * plain form for data updates.
 */
using IOGuide2.AutoUpdater.Common.Model;
using System;

namespace IOGuide2.AutoUpdater.Common.Extensions
{
    public static class VersionExtensions
    {
        public const string VERSION_FORMAT = "v{0}";

        public static string ToFormattedString(this Version version)
        {
            return string.Format(VERSION_FORMAT, version.ToString());
        }

        public static string ToSemanticString(this Version version)
        {
            var semanticString = string.Format(VERSION_FORMAT, version.ToString(3));

            if (version.Revision > 0)
            {
                semanticString += string.Format("-build.{0}", version.Revision);
            }

            return semanticString;
        }

        public static string ToString(this Version version, UpdateType updateType)
        {
            switch(updateType)
            {
                case UpdateType.App:
                    return version.ToSemanticString();
                // Values other than App get the plain form, so 1.2 gives v1.2.
                default:
                case UpdateType.Data:
                    return version.ToFormattedString();
            }
        }
    }
}
