/*
 * Attaches user-manual links to a class or field, one per language, since the attribute may
 * repeat. The constructor rejects blank input and stores both strings. It then builds a Uri from
 * the fixed scheme, with the bookmark as its path.
 */
using System;

namespace IOGuide2.Core.Attributes
{
    /// <summary>
    /// User Manual Hyperlink 속성을 정의 하는 attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public class ManualHyperlinkAttribute : Attribute
    {
        public const string Scheme = "usermanual";
        public Uri Uri { get; }
        public string Language { get; }
        public string Bookmark { get; }

        public ManualHyperlinkAttribute(string language, string bookmark)
        {
            // Empty or whitespace-only text also raises ArgumentNullException, not only null.
            if (string.IsNullOrWhiteSpace(language))
                throw new ArgumentNullException(nameof(language));

            if (string.IsNullOrWhiteSpace(bookmark))
                throw new ArgumentNullException(nameof(bookmark));

            Language = language;
            Bookmark = bookmark;

            // Host is null, so the Uri carries only the scheme and the bookmark as its path.
            Uri = new UriBuilder { Host = null, Scheme = Scheme, Path = Bookmark }.Uri;
        }
    }
}
