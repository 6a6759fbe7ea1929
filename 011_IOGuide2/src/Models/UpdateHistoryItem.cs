/*
 * Pairs a release note with its update type for the update history list. The HTML page is rendered
 * once, in the constructor, from the header string and the note's Markdown body.
 */
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Utilities;
using System;

namespace IOGuide2.Models
{
    public class UpdateHistoryItem
    {
        public string HtmlDocument { get; }

        public UpdateType UpdateType { get; }

        public ReleaseNote ReleaseNote { get; }

        public string DisplayName
        {
            get
            {
                return ReleaseNoteUtility.GetHeaderString(ReleaseNote, UpdateType);
            }
        }

        public UpdateHistoryItem(UpdateType updateType, ReleaseNote releaseNote)
        {
            UpdateType = updateType;
            ReleaseNote = releaseNote ?? throw new ArgumentNullException(nameof(releaseNote));
            // DisplayName is read here, so ReleaseNote must already be assigned. The null check on
            // the line above guarantees that.
            HtmlDocument = ReleaseNoteUtility.GetHtmlDocument(DisplayName, ReleaseNoteUtility.GetMarkdownBodyContent(ReleaseNote, UpdateType));
        }
    }
}
