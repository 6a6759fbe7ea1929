/*
 * Turns a 16-bit revision into text, with the high byte as the major part and the low byte as a
 * three-digit minor part. It wraps that text in localized templates for a single revision, a
 * range, or an "or higher" form. The localized variants return null when no UI language resource
 * is loaded.
 */
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Utilities;

public static class RevisionUtility
{
    public const string RevisionRangeFormat = "{0} ~ {1}";
    public const string RevisionHigherFormat = "{0}+";

    public static string ToRawString(ushort revision)
    {
        byte majorRevision = (byte)(revision >> 8 & 0xFF);
        byte minorRevision = (byte)(revision & 0xFF);
        // E.g. 0x0205 gives "2.005" and 0x1A0C gives "26.012".
        return string.Format("{0}.{1:D3}", majorRevision, minorRevision);
    }

    public static string? ToFormattedString(ushort revision)
    {
        return LanguageManager.This.UI?.Format("Common.Text.RevisionFormat", ToRawString(revision));
    }

    public static string? ToRangeFormattedString(ushort minRev, ushort maxRev)
    {
        if(minRev == maxRev)
        {
            return ToFormattedString(minRev);
        }

        return string.Format(RevisionRangeFormat, ToFormattedString(minRev), ToFormattedString(maxRev));
    }

    public static string? ToHigherFormattedString(ushort revision)
    {
        return LanguageManager.This.UI?.Format("Common.Text.RevisionHigherFormat", ToFormattedString(revision));
    }

    public static string? ToRangeFormattedDescription(ushort minRev, ushort maxRev)
    {
        if (minRev == maxRev)
        {
            return ToFormattedString(minRev);
        }

        // Unlike ToRangeFormattedString, only the lower bound gets the localized wrapper and the
        // upper bound stays raw, e.g. "<localized 1.000> ~ 2.000".
        return string.Format(RevisionRangeFormat, ToFormattedString(minRev), ToRawString(maxRev));
    }

    public static string ToHigherFormattedDescription(ushort revision)
    {
        // Uses the fixed "{0}+" pattern rather than the localized higher-revision template.
        return string.Format(RevisionHigherFormat, ToFormattedString(revision));
    }
}
