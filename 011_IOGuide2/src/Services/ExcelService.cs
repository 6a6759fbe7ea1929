/*
 * Exports a Project to an .xlsx workbook through Excel COM interop. SaveAs starts a hidden Excel
 * instance and adds a blank workbook. It writes a project overview page, then calls five page
 * methods for each network adapter with a 1-based index, then writes a project inquiry page. It
 * then deletes the workbook's first sheet, saves, and in every case closes the workbook and shuts
 * Excel down. The page methods share only the workbook passed to them and helpers such as
 * AddWorksheet and TextDictionary.
 */
using IOGuide2.AppResources;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.View.Controls;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using WinForms = System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace IOGuide2.Services
{
    public partial class ExcelService : DocumentService<Workbook>, IExcelService
    {
        #region Constants

        /// <summary>
        /// Win32 WM_QUIT message id, posted to Excel's main window during shutdown.
        /// </summary>
        public const int WM_QUIT = 18;

        /// <summary>
        /// Widths are in Excel's character-width units and are applied after AutoFit, so they
        /// override it.
        /// </summary>
        public const int NAME_COLUMN_WIDTH = 50;
        public const int DESC_COLUMN_WIDTH = 70;
        public const int COLUMN_INDENT_WIDTH = 2;
        public const int COLUMN_HEADER_COLOR = 0x80FFFF;
        public const int COLUMN_HEADER_HEIGHT = 18;
        #endregion

        /// <summary>
        /// Posts a message to a window handle without waiting for it to be processed.
        /// </summary>
        [DllImport("User32.Dll", EntryPoint = "PostMessage")]
        public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Dialog filter in "description|pattern" form, so only .xlsx files are offered.
        /// </summary>
        public override string FileFilter { get; } = "Excel files (*.xlsx)|*.xlsx;";

        /// <summary>
        /// All dependencies go to the base class; this class keeps no instance state of its own.
        /// </summary>
        public ExcelService(IImageService imageService, ISettingsService settingsService, VirtualNAListView virtualNAListView)
            : base(imageService, settingsService, virtualNAListView)
        {

        }

        public override void SaveAs(Project project, string path)
        {
            // Both start null so the finally block only releases what was actually created.
            Excel.Application excelApp = null; ;
            Excel.Workbook workbook = null;
            try
            {
                try
                {
                    // Creating the COM Application fails when Excel is not registered on the
                    // machine, which is reported as ExcelNotInstalled.
                    excelApp = new Excel.Application();
                }
                catch (Exception ex)
                {
                    throw new SolmetorException(ex, DocumentServiceCode.ExcelNotInstalled);
                }
                
                
                excelApp.Visible = false;
                // Suppresses Excel prompts, such as the confirmation for deleting a sheet or
                // overwriting an existing file at path.
                excelApp.DisplayAlerts = false;
                excelApp.StandardFontSize = 8.5;
                excelApp.StandardFont = _settingsService.Settings.FontFamily;

                workbook = excelApp.Workbooks.Add(Missing.Value);

                ProjectOverviewPage(workbook, project);
                // Adapter numbers are 1-based, so the third adapter in NAList is passed as 3.
                for (int i = 0; i < project.NAList.Count; i++)
                {
                    var netAdapter = project.NAList[i];
                    NetworkAdapterOverviewPage(workbook, i + 1, netAdapter);
                    ImageViewPage(workbook, i + 1, netAdapter);
                    AddressMapPage(workbook, i + 1, netAdapter);
                    ParametersPage(workbook, i + 1, netAdapter);
                    InquiryPage(workbook, i + 1, netAdapter);
                }
                ProjectInquiryPage(workbook, project);

                //delete sheet "Sheet 1"
                workbook.Worksheets[1].Delete();

                // Only the path and the exclusive access mode are given; Missing.Value leaves
                // every other SaveAs option at Excel's default.
                workbook.SaveAs(path,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value,
                                Excel.XlSaveAsAccessMode.xlExclusive,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value
                                );
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (workbook is not null)
                {
                    // Closes without passing a save choice, after SaveAs has already written the
                    // file.
                    workbook.Close(Missing.Value, Missing.Value, Missing.Value);
                }
                if (excelApp is not null)
                {
                    excelApp.Quit();
                    // Posts WM_QUIT to Excel's window handle after Quit, so the hidden instance's
                    // message loop also ends.
                    PostMessage(new System.IntPtr(excelApp.Hwnd), WM_QUIT, 0, 0);
                }
            }
        }

        /// <summary>
        /// Lays out a table starting with a header row on row 2. Each adapter gets one row,
        /// followed by one row for each of its I/O cards.
        /// </summary>
        protected override void ProjectOverviewPage(Workbook workbook, Project project)
        {
            // The same text names the sheet and becomes its header.
            string workbookName = GetProjectHeader();
            var worksheet = AddWorksheet(workbook, workbookName);

            // Merge
            worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 2]].Merge();

            // Apply Center Aligment
            worksheet.Columns[3, Missing.Value].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

            // Add initial headers
            worksheet.Cells[2, 1] = TextDictionary[nameof(SolmetorNA.Name)];
            worksheet.Cells[2, 3] = TextDictionary["ModelName"];
            worksheet.Cells[2, 4] = TextDictionary["Description"];

            // Set Column Header Styles
            SetColumnHeaderStyle(worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 4]]);

            //Add NA parameters to list table
            int row = 3;
            foreach (var na in project.NAList)
            {
                // Post-increment writes the current row before moving on, so row always points at
                // the next free line.
                AddNAOverviewRow(worksheet, row++, na);
                foreach (var io in na.IOExpansionSlot)
                {
                    AddIOOverviewRow(worksheet, row++, io);
                }

                // Merge for Category / Model Name if there is at least one I/O card
                if (na.IOExpansionSlot.Any())
                {
                    // Merges column 1 beside the adapter's I/O rows. For example, an adapter on
                    // row 3 with two cards fills rows 4 to 5, leaving row at 6, so rows 4 to 5 are
                    // merged.
                    worksheet.Range[worksheet.Cells[row - na.IOExpansionSlot.Count, 1], worksheet.Cells[row - 1, 1]].Merge();
                }
            }

            // Automatically expand columns left to right to fit largest text.
            worksheet.Columns.AutoFit();
            // Column 1 is narrowed to a small indent and column 2 is widened for names, replacing
            // the widths that AutoFit chose.
            worksheet.Columns[1, Missing.Value].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet.Columns[2, Missing.Value].ColumnWidth = NAME_COLUMN_WIDTH;

            AddWorksheetHeader(worksheet, workbookName);
        }
    }
}
