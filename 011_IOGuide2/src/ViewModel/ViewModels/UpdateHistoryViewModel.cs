/*
 * Builds a two-tab history of application and data release notes for a dialog that has no owner
 * window. Each release note from AppManager becomes an UpdateHistoryItem, and each tab lists its
 * items newest version first. The application tab starts selected. The window size and the list
 * width are kept in application settings.
 */
using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Managers;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "업데이트 이력")]
    [ManualHyperlink("en-US", "Update History")]
    public class UpdateHistoryViewModel : DialogViewModel
    {
        #region Private Fields
        private UpdateHistoryTabItem _selectedTabItem;
        #endregion

        #region Inherited From DialogViewModel
        public override double Width
        {
            get => IOGuide2.Properties.Settings.Default.UpdateHistoryViewWidth;
            set => IOGuide2.Properties.Settings.Default.UpdateHistoryViewWidth = value;
        }
        public override double Height
        {
            get => IOGuide2.Properties.Settings.Default.UpdateHistoryViewHeight;
            set => IOGuide2.Properties.Settings.Default.UpdateHistoryViewHeight = value;
        }
        #endregion

        public UpdateHistoryTabItem AppTabItem { get; }
        public UpdateHistoryTabItem DataTabItem { get; }
        public IEnumerable<UpdateHistoryTabItem> TabItems { get; }
        public UpdateHistoryTabItem SelectedTabItem
        {
            get => _selectedTabItem;
            set => Set(ref _selectedTabItem, value);
        }
        /// <summary>
        /// The list column width is read from and written to settings, so every instance of this
        /// dialog shares the last value set.
        /// </summary>
        public GridLength ListWidth
        {
            get => Properties.Settings.Default.UpdateHistoryViewListWidth;
            set => Properties.Settings.Default.UpdateHistoryViewListWidth = value;
        }

        public UpdateHistoryViewModel()
            : base("UpdateHistoryIcon")
        {
            Title = LanguageManager.This.UI["View.UpdateHistory.Title"];
            HasNoOwner = true;

            var appUpdateHistoryItemCollection = new List<UpdateHistoryItem>();


            foreach (var releaseNote in AppManager.This.AppReleaseNotes)
            {
                appUpdateHistoryItemCollection.Add(new UpdateHistoryItem(AutoUpdater.Common.Model.UpdateType.App, releaseNote));
            }

            var dataUpdateHistoryItemCollection = new List<UpdateHistoryItem>();

            // This check compares references. Data notes are skipped, leaving the data tab empty,
            // only when AppManager holds the very DefaultReleaseNotes instance; an equal but
            // separate collection would still be listed.
            if (!ReferenceEquals(AppManager.This.DataReleaseNotes, DataUtility.DefaultReleaseNotes))
            {
                foreach (var releaseNote in AppManager.This.DataReleaseNotes)
                {
                    dataUpdateHistoryItemCollection.Add(new UpdateHistoryItem(AutoUpdater.Common.Model.UpdateType.Data, releaseNote));
                }
            }

            // The array initializer also assigns AppTabItem and DataTabItem, so the two named
            // properties and TabItems refer to the same two objects.
            TabItems = new UpdateHistoryTabItem[]
            {
                AppTabItem = new UpdateHistoryTabItem(AutoUpdater.Common.Model.UpdateType.App, appUpdateHistoryItemCollection.OrderByDescending(x => x.ReleaseNote.Version)),
                DataTabItem = new UpdateHistoryTabItem(AutoUpdater.Common.Model.UpdateType.Data, dataUpdateHistoryItemCollection.OrderByDescending(x => x.ReleaseNote.Version))
            };
            SelectedTabItem = AppTabItem;
        }
    }
}
