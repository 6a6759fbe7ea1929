/*
 * Builds HTML for release notes: localized names and descriptions of update types, a header of
 * version and date, the note's Markdown converted with Markdig, and a minimal UTF-8 page around a
 * body.
 */
using System.Net;
using IOGuide2.AutoUpdater.Common.Extensions;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Core.Managers;
using Markdig;

namespace IOGuide2.Utilities
{
    /// <summary>
    /// Release notes as HTML pages: a header per version and the note's Markdown as HTML.
    /// </summary>
    public static class ReleaseNoteUtility
    {
        public const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// Looks up UI text under a key built from the enum value's name.
        /// </summary>
        public static string GetUpdateTypeName(this UpdateType updateType) => LanguageManager.This.UI[$"Model.UpdateType.{updateType}.Name"];

        public static string GetUpdateTypeDescription(this UpdateType updateType) => LanguageManager.This.UI[$"Model.UpdateType.{updateType}.Description"];

        public static string GetHeaderString(ReleaseNote releaseNote, UpdateType updateType)
            => $"{releaseNote.Version.ToString(updateType)} ({releaseNote.DateTime.ToString(DATE_FORMAT)})";

        /// <summary>
        /// The header is HTML-encoded, but the converted Markdown is inserted as produced. Null
        /// content leaves only the header.
        /// </summary>
        public static string GetMarkdownBodyContent(ReleaseNote releaseNote, UpdateType updateType)
            => $"<h2>{WebUtility.HtmlEncode(GetHeaderString(releaseNote, updateType))}</h2>{Markdown.ToHtml(releaseNote.Content ?? string.Empty)}";

        /// <summary>
        /// The title is encoded and bodyContent is inserted unchanged, so callers pass ready HTML.
        /// </summary>
        public static string GetHtmlDocument(string title, string bodyContent)
            => $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head><body>{bodyContent}</body></html>";
    }
}
