/*
 * Represents one tab of update history for an UpdateType. Its header and description come from the
 * type's name and description helpers, and its selected item raises change notifications. The
 * constructor selects the first item, or null when items is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Models;
using IOGuide2.Utilities;

using GalaSoft.MvvmLight;

namespace IOGuide2.ViewModels;

public class UpdateHistoryTabItem : ObservableObject
{
    private UpdateHistoryItem? _selectedItem;

    public string Header { get; }
    public string Description { get; }
    public UpdateType UpdateType { get; }
    public IEnumerable<UpdateHistoryItem> Items { get; }

    public UpdateHistoryItem? SelectedItem
    {
        get => _selectedItem;
        set => Set(ref _selectedItem, value);
    }

    public UpdateHistoryTabItem(UpdateType updateType, IEnumerable<UpdateHistoryItem> items)
    {
        UpdateType = updateType;
        Header = UpdateType.GetUpdateTypeName();
        Description = UpdateType.GetUpdateTypeDescription();
        Items = items ?? throw new ArgumentNullException(nameof(items));
        SelectedItem = Items.FirstOrDefault();
    }
}
