/*
 * Keeps a most-recent-first list of files that holds at most nine entries. Inserting a path that
 * is already listed, compared case-insensitively, moves that entry instead of duplicating it, and
 * entries beyond the limit are dropped from the end. After every change each entry's Index is
 * renumbered from 1 to match its position.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace IOGuide2.Core.Models;

public class RecentFileCollection : ObservableCollection<RecentFile>
{
    public const int MAX_RECENT_FILES = 9;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnCollectionChanged(e);

        foreach (var recentFile in Items)
        {
            recentFile.Index = Items.IndexOf(recentFile) + 1;
        }
    }

    protected override void InsertItem(int index, RecentFile item)
    {
        RecentFile? existing = this.FirstOrDefault(x => string.Compare(x.FilePath, item.FilePath, true) == 0);
        if (existing != null)
        {
            // Removing an earlier entry shifts later items down by one, so the target moves with
            // them; e.g. in [A,B,C,D], inserting a new B at 3 removes B and inserts at 2, still
            // before D.
            if (IndexOf(existing) < index)
            {
                --index;
            }
            base.Remove(existing);
        }

        base.InsertItem(index, item);

        // This is zero or negative while under the limit, and then nothing is removed.
        int count = Count - MAX_RECENT_FILES;
        for (int i = 0; i < count; ++i)
        {
            RemoveAt(Count - 1);
        }
    }

    public void Remove(string? filePath)
    {
        RecentFile? recentFile = this.FirstOrDefault(x => string.Compare(x.FilePath, filePath, true) == 0);
        if(recentFile != null)
        {
            base.Remove(recentFile);
        }
    }
}
