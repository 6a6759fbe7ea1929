/*
 * Writes one adapter's image view sheet: the module size label and value in row 2, then the
 * adapter list view picture. Columns are fitted before the page header is added.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Models;
using IOGuide2.ViewModels;
using log4net;
using MigraDoc.Rendering;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Documents;
using Excel = Microsoft.Office.Interop.Excel;

namespace IOGuide2.Services
{
    public partial class ExcelService : DocumentService<Excel.Workbook>, IExcelService, IDocumentService
    {
        #region Methods
        protected override void ImageViewPage(Excel.Workbook workbook, int index, SolmetorNA na)
        {
            string header = GetImageViewHeader(index);
            Excel.Worksheet worksheet = AddWorksheet(workbook, header);

            // Module Size.
            worksheet.Cells[2, 1].Value = TextDictionary["ModuleSize"] + ": ";
            // Gets null when the adapter has no total module size.
            worksheet.Cells[2, 2].Value = GetModuleSize(na);

            // Neutral Area List View.
            AddNAListViewImage(worksheet, na);
            worksheet.Columns.AutoFit();

            AddWorksheetHeader(worksheet, header);
        }
        #endregion
    }
}
