/*
 * Shows a set of inquiry items in a dialog and lets the user export them to a CSV file. The
 * constructor keeps the item list, builds an InquiryTreeModel from that same list, and wires the
 * close and save-as commands. Save-as asks for a path through a SaveFileDialog and passes it to
 * SaveAsFile. SaveAsFile writes only the items with a positive quantity and then opens the written
 * file. The dialog size is read from and written to application settings.
 */
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "인쿼리")]
    [ManualHyperlink("en-US", "Inquiry")]
    public class InquiryViewModel : DialogViewModel
    {
        #region Private Fields
        private Common.SolmetorParam.IParam _selectedValue;
        #endregion

        public ISolmetorModel Target { get; }
        public InquiryTreeModel TreeModel { get; }
        public List<InquiryItem> InquiryItems { get; }

        public Common.SolmetorParam.IParam SelectedValue
        {
            get => _selectedValue;
            set => Set(ref _selectedValue, value);
        }

        #region Inherited From DialogViewModel
        /// <summary>
        /// Size lives in Properties.Settings.Default rather than in a field, so every instance of
        /// this dialog shares the last size that was set.
        /// </summary>
        public override double Width
        {
            get => Properties.Settings.Default.InquiryViewWidth;
            set => Properties.Settings.Default.InquiryViewWidth = value;
        }

        public override double Height
        {
            get => Properties.Settings.Default.InquiryViewHeight;
            set => Properties.Settings.Default.InquiryViewHeight = value;
        }
        #endregion
        public ICommand CloseCommand { get; }
        public ICommand SaveAsCommand { get; }

        public InquiryViewModel(ISolmetorModel target, List<InquiryItem> inquiryItems)
            : base("InquiryIcon")
        {
            Target = target ?? throw new NullReferenceException(nameof(target));
            InquiryItems = inquiryItems ?? throw new NullReferenceException(nameof(inquiryItems));
            TreeModel = new InquiryTreeModel(inquiryItems);

            CloseCommand = new RelayCommand(OnCloseExecuted);
            SaveAsCommand = new RelayCommand(OnSaveAsExecuted);

            Title = LanguageManager.This.UI["View.Inquiry.Title"];
        }

        private void SaveAsFile(string path)
        {
            try
            {
                using (var streamWriter = new System.IO.StreamWriter(path))
                {
                    streamWriter.WriteLine("No.,Model Name,Quantity");

                    // The counter no advances only on written rows, so rows are numbered without
                    // gaps: raw values 2, 0, 5 give rows numbered 1 and 2, and the zero item is
                    // left out.
                    for (int i = 0, no = 1; i < InquiryItems.Count; i++)
                    {
                        var inquiryItem = InquiryItems[i];

                        if (inquiryItem.RawValue > 0)
                        {
                            streamWriter.WriteLine($"{no++},{inquiryItem.ModelName},{inquiryItem.RawValue}");
                        }
                    }
                }

                // The file is opened only after the using block has disposed the writer and
                // flushed the data. Any failure in writing or opening is logged here and does not
                // reach the caller.
                _ = AppManager.This.ProcessStart(path);
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }

        private void OnCloseExecuted(object obj) => SetDialogResult(true);

        private void OnSaveAsExecuted(object obj)
        {
            // With an empty list no save dialog appears. With items that are all zero, a file
            // holding only the header row is still written.
            if (InquiryItems.Any())
            {
                var dialog = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    OverwritePrompt = true,
                    FileName = SolutionManager.This.SelectedProject.Name,
                    Filter = "CSV Files (*.csv)|*.csv"
                };

                if (dialog.ShowDialog() == true)
                {
                    SaveAsFile(dialog.FileName);
                }
            }
        }
    }
}
