/*
 * Prepares the prompt shown when a newer application or data version is available, and reports the
 * user's choice as a dialog result. SetReleaseNoteManifest must be called after construction to
 * fill UpdateConfirmMessage and ReleaseNoteItems from a manifest. It compares the versions
 * reported by AppManager with each part's latest version. Release notes newer than the installed
 * version are merged into one HTML document per update type. Yes gives true and No gives false;
 * disabling update checks also gives false, after clearing CheckForUpdates in the settings
 * service.
 */
using GalaSoft.MvvmLight.Command;
using IOGuide2.AutoUpdater.Common.Extensions;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Utilities;
using IOGuide2.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.ViewModel.ViewModels
{
    public class UpdateConfirmViewModel : DialogViewModel
    {
        #region Private Constants
        private const string HR_TAG = "<hr>";
        #endregion

        #region Private Fields
        private readonly ISettingsService _settingsService;
        private object _selectedItem;
        private string _updateConfirmMessage;
        private List<ReleaseNoteItem> _releaseNoteItems;
        #endregion

        #region Inherited From DialogViewModel
        public override double Width
        {
            get => IOGuide2.Properties.Settings.Default.UpdateConfirmViewWidth;
            set => IOGuide2.Properties.Settings.Default.UpdateConfirmViewWidth = value;
        }
        public override double Height
        {
            get => IOGuide2.Properties.Settings.Default.UpdateConfirmViewHeight;
            set => IOGuide2.Properties.Settings.Default.UpdateConfirmViewHeight = value;
        }
        #endregion

        public string UpdateTitle { get; }
        public object SelectedItem
        {
            get => _selectedItem;
            set => Set(ref _selectedItem, value);
        }
        public string UpdateConfirmMessage
        {
            get => _updateConfirmMessage;
            private set => Set(ref _updateConfirmMessage, value);
        }
        public List<ReleaseNoteItem> ReleaseNoteItems
        {
            get => _releaseNoteItems;
            private set => Set(ref _releaseNoteItems, value);
        }

        public UpdateConfirmViewModel(ISettingsService settingsService)
            : base(null)
        {
            _settingsService = settingsService;

            Title = LanguageManager.This.UI["View.UpdateConfirm.Title"];
            Topmost = true;
            WindowStyle = WindowStyle.ToolWindow;

            UpdateTitle = LanguageManager.This.UI.Format("View.UpdateConfirm.Text.UpdateTitle", "IOGuide2");
        }

        /// <summary>
        /// Both parts of the manifest are read unconditionally, so AppReleaseNotes and
        /// DataReleaseNotes must both be present even when only one part has an update.
        /// </summary>
        internal void SetReleaseNoteManifest(ReleaseNoteManifest releaseNoteManifest)
        {
            var latestAppVersion = releaseNoteManifest.AppReleaseNotes.LatestVersion;
            var latestDataVersion = releaseNoteManifest.DataReleaseNotes.LatestVersion;

            var stringBuilder = new StringBuilder();

            // One availability line is added for each part whose installed version is below its
            // latest. The confirm question is always appended last, so when neither part is newer
            // the message holds only that question.
            if (AppManager.This.AppVersion < latestAppVersion)
            {
                _ = stringBuilder.AppendLine(GetUpdateConfirmMessage(UpdateType.App, AppManager.This.AppVersion, latestAppVersion));
            }

            if (AppManager.This.DataVersion < latestDataVersion)
            {
                _ = stringBuilder.AppendLine(GetUpdateConfirmMessage(UpdateType.Data, AppManager.This.DataVersion, latestDataVersion));
            }

            _ = stringBuilder.Append(LanguageManager.This.UI["View.UpdateConfirm.Text.ConfirmMessage"]);

            UpdateConfirmMessage = stringBuilder.ToString();

            // A part without newer notes yields null and is dropped, so the list holds zero, one
            // or two items. The first item, if any, starts selected.
            ReleaseNoteItems = new ReleaseNoteItem[]
            {
                GetReleaseNotesHtmlDocument(UpdateType.App, AppManager.This.AppVersion, releaseNoteManifest.AppReleaseNotes),
                GetReleaseNotesHtmlDocument(UpdateType.Data, AppManager.This.DataVersion, releaseNoteManifest.DataReleaseNotes)
            }.Where(x => x != null).ToList();

            SelectedItem = ReleaseNoteItems.FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the installed version is already the latest. Otherwise only notes with
        /// a higher version are kept: with 1.2 installed and notes 1.1, 1.3 and 1.4, the last two
        /// are kept.
        /// </summary>
        private ReleaseNoteItem GetReleaseNotesHtmlDocument(UpdateType updateType, Version currentVersion, ReleaseNotes releaseNotes)
        {
            var bodyContentCollection = new List<string>();

            if (currentVersion < releaseNotes.LatestVersion)
            {
                // Reverse flips the order in which the notes are stored before each one is turned
                // into body content. The pieces are then joined with an hr tag between them, with
                // none before the first or after the last.
                foreach (var releaseNote in releaseNotes.Where(x => x.Version > currentVersion).Reverse())
                {
                    bodyContentCollection.Add(ReleaseNoteUtility.GetMarkdownBodyContent(releaseNote, updateType));
                }

                return new ReleaseNoteItem(
                    ReleaseNoteUtility.GetUpdateTypeName(updateType),
                    ReleaseNoteUtility.GetHtmlDocument(string.Empty, string.Join(HR_TAG, bodyContentCollection)));
            }

            return null;
        }

        private string GetUpdateConfirmMessage(UpdateType updateType, Version currentVersion, Version latestVersion)
        {
            var updateTypeName = ReleaseNoteUtility.GetUpdateTypeName(updateType);
            return LanguageManager.This.UI.Format("View.UpdateConfirm.Text.AvailableMessage", updateTypeName, latestVersion.ToString(updateType), currentVersion.ToString(updateType));
        }

        #region Event Handler
        public void OnYes(object sender, RoutedEventArgs e) => SetDialogResult(true);

        public void OnNo(object sender, RoutedEventArgs e) => SetDialogResult(false);

        /// <summary>
        /// The setting is changed on the service only, and the dialog result is the same false as
        /// for No.
        /// </summary>
        public void OnDisableUpdateChecks(object sender, RoutedEventArgs e)
        {
            _settingsService.Settings.CheckForUpdates = false;
            SetDialogResult(false);
        }
        #endregion
    }
}
