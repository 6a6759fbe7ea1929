/*
 * Formats a module display name followed by a revision in parentheses. It also finds the last I/O
 * configurator of a distributed group. Without power isolation that is simply the list's last
 * item. With it, scanning starts after the given configurator and stops at the first power
 * expansion I/O.
 */
using System.Collections.Generic;
using System.Linq;

using IOGuide2.Core.Models;

namespace IOGuide2.Core.Utilities;

public static class ModuleUtility
{
    public static string ToFormattedString(string displayName, CompatibleRevision compatibleRevision)
    {
        return $"{displayName} ({compatibleRevision.Description})";
    }

    public static string ToFormattedString(string displayName, Revision revision)
    {
        return $"{displayName} ({RevisionUtility.ToFormattedString(revision.RawRevision)})";
    }

    public static IOConfigurator? GetLastDistributedIOConfigurator(IList<IOConfigurator> ioConfigurators, IOConfigurator? ioConfigurator, bool powerIsolated)
    {
        if (powerIsolated)
        {
            IOConfigurator? lastConfigurator = ioConfigurator;

            // A null or unlisted configurator starts the scan at 0, since IndexOf gives -1 and
            // adding 1 yields 0.
            int startIndex = lastConfigurator == null ? 0 : ioConfigurators.IndexOf(lastConfigurator) + 1;

            foreach (IOConfigurator configurator in ioConfigurators.Skip(startIndex))
            {
                // E.g. [A, B, P, C] with A given and P a power expansion I/O: B is taken and P
                // stops the scan, so B is returned; if B were the power I/O, A would be returned.
                if (configurator.IO.IsPowerExpansionIO)
                {
                    break;
                }

                lastConfigurator = configurator;
            }

            return lastConfigurator;
        }
        else
        {
            return ioConfigurators.LastOrDefault();
        }
    }
}
