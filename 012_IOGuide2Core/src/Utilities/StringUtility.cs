/*
 * Shared string constants for web views, units, fonts, languages, slot attribute labels and
 * range-status markers, plus a helper that flattens text to a single line.
 */
namespace IOGuide2.Core.Utilities;

public static class StringUtility
{
    public const string AboutBlank = "about:blank";
    public const string CommaSeparator = ", ";
    public const string WebView2Data = "WebView2Data";
    public const string MilliAmphere = "mA";
    public const string Vdc24 = "@24Vdc";
    public const string Current5Vdc = $"{MilliAmphere} @5Vdc";
    public const string NewLine = "\n";
    public const string CarriageReturn = "\r";
    public const string HorizontalTab = "\t";
    public const string Space = " ";
    public const string DefaultFont = "Segoe UI";
    public const string DefaultLanguage = "en-US";
    public const string KoreanLanguage = "ko-KR";
    public const string AttributePrimary = "PRI";
    public const string AttributeNonID = "Non-ID";
    public const string SlotNonID = " - ";

    public const string OverRun = "[OVERRUN]";
    public const string UnderRun = "[UNDERRUN]";
    public const string OpenOrOverranged = "[OPEN or OVER-RANGED]";

    public static string? ToSingleLine(string? value)
    {
        if (string.IsNullOrEmpty(value)) return null;
        // LF becomes a space while CR and tab are removed, so "a\r\nb\tc" becomes "a bc"; null or
        // empty input returns null, not an empty string.
        return value.Replace(NewLine, " ").Replace(CarriageReturn, string.Empty).Replace(HorizontalTab, string.Empty);
    }
}
