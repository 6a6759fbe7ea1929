/*
 * Holds a required header and optional content, both fixed at construction.
 */
namespace IOGuide2.ViewModels;

public class ReleaseNoteItem
{
    public string Header { get; }
    public string? Content { get; }

    public ReleaseNoteItem(string header, string? content)
    {
        Header = header;
        Content = content;
    }
}
