/*
 * Writes one adapter's parameters sheet and its inquiry sheet. The parameters sheet nests names by
 * column, with the value always in column 4. The inquiry sheet lists one row for each item
 * SolutionManager returns for the adapter.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using Microsoft.Office.Interop.Excel;
using System;
using System.Windows;

namespace IOGuide2.Services
{
    public partial class ExcelService : DocumentService<Microsoft.Office.Interop.Excel.Workbook>, IExcelService
    {
        #region Methods
        protected override void ParametersPage(Microsoft.Office.Interop.Excel.Workbook workbook, int index, SolmetorNA na)
        {
            string worksheetName = GetParametersHeader(index);
            var worksheet = AddWorksheet(workbook, worksheetName);

            worksheet.Columns[4].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
            worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 3]].Merge();
            worksheet.Cells[2, 1].Value = TextDictionary["Name"];
            worksheet.Cells[2, 4].Value = TextDictionary["Value"];

            SetColumnHeaderStyle(worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 4]]);
            // Data rows start below the header in row 2, and AddParameterNARow advances rowIndex
            // once for each row it writes.
            int rowIndex = 3;
            AddParameterNARow(worksheet.Cells, na, ref rowIndex);
            worksheet.Columns.AutoFit();
            // Column 1 holds the adapter name and column 2 the adapter parameter and module names.
            // Column 3 holds module parameter names and column 4 the values.
            worksheet.Columns[1].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet.Columns[2].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet.Columns[3].ColumnWidth = NAME_COLUMN_WIDTH;
            worksheet.Columns[4].ColumnWidth = NAME_COLUMN_WIDTH;

            AddWorksheetHeader(worksheet, worksheetName);
        }

        protected override void InquiryPage(Microsoft.Office.Interop.Excel.Workbook workbook, int index, SolmetorNA na)
        {
            string worksheetName = GetInquiryHeader(index);
            var worksheet = AddWorksheet(workbook, worksheetName);

            worksheet.Columns[1].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            worksheet.Columns[2].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;

            // Assigning to the cell itself sets its value, just as the .Value assignments
            // elsewhere do.
            worksheet.Cells[2, 1] = TextDictionary["ModelName"];
            worksheet.Cells[2, 2] = TextDictionary["Quantity"];
            worksheet.Cells[2, 3] = TextDictionary["Description"];
            SetColumnHeaderStyle(worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 3]]);

            var inquiryItems = SolutionManager.This.GetInquiryItems(na);
            int rowIndex = 3;
            foreach (var inquiryItem in inquiryItems)
            {
                worksheet.Cells[rowIndex, 1] = inquiryItem.ModelName;
                // RawValue fills the Quantity column. Items appear in the order GetInquiryItems
                // yields them.
                worksheet.Cells[rowIndex, 2] = inquiryItem.RawValue;
                worksheet.Cells[rowIndex, 3] = inquiryItem.Description;
                rowIndex++;
            }

            worksheet.Columns.AutoFit();
            worksheet.Columns[3].ColumnWidth = DESC_COLUMN_WIDTH;
            AddWorksheetHeader(worksheet, worksheetName);
        }
        #endregion Methods
    }
}
