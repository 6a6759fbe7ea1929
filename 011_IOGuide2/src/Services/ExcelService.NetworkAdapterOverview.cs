/*
 * Writes one adapter's overview sheet. Rows 2 to 4 pair a label in merged columns 1 and 2 with the
 * adapter's name, description and bus in merged columns 3 and 4. Row 5 heads a component table,
 * and from row 6 the adapter and then each expansion module get one row each.
 */
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using System;
using System.Linq;
using System.Reflection;
using Ex = Microsoft.Office.Interop.Excel;

namespace IOGuide2.Services
{
    public partial class ExcelService : DocumentService<Ex.Workbook>, IExcelService
    {
        protected override void NetworkAdapterOverviewPage(Ex.Workbook workbook, int index, SolmetorNA na)
        {
            string networkAdapterHeader = GetNetworkAdapterHeader(index);
            Ex.Worksheet worksheet = AddWorksheet(workbook, networkAdapterHeader);

            // module name
            worksheet.Range[worksheet.Cells[5, 1], worksheet.Cells[5, 2]].Merge();
            worksheet.Columns[3].HorizontalAlignment = Ex.XlHAlign.xlHAlignCenter;

            worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 2]].Merge();
            worksheet.Range[worksheet.Cells[3, 1], worksheet.Cells[3, 2]].Merge();
            worksheet.Range[worksheet.Cells[4, 1], worksheet.Cells[4, 2]].Merge();

            worksheet.Range[worksheet.Cells[2, 3], worksheet.Cells[2, 4]].Merge();
            worksheet.Range[worksheet.Cells[3, 3], worksheet.Cells[3, 4]].Merge();
            worksheet.Range[worksheet.Cells[4, 3], worksheet.Cells[4, 4]].Merge();

            // module details
            worksheet.Cells[2, 1].Value = TextDictionary["Name"];
            worksheet.Cells[3, 1].Value = TextDictionary["Description"];
            worksheet.Cells[4, 1].Value = TextDictionary["Communication"];

            // Left alignment on these cells overrides the centering set on all of column 3, so
            // only the detail values are left aligned.
            worksheet.Cells[2, 3].HorizontalAlignment = Ex.XlHAlign.xlHAlignLeft;
            worksheet.Cells[3, 3].HorizontalAlignment = Ex.XlHAlign.xlHAlignLeft;
            worksheet.Cells[4, 3].HorizontalAlignment = Ex.XlHAlign.xlHAlignLeft;

            worksheet.Cells[2, 3].Value = na.Name;
            worksheet.Cells[3, 3].Value = na.Description;
            worksheet.Cells[4, 3].Value = $"{na.CommBus}";

            // "Module Components"
            worksheet.Range[worksheet.Cells[5, 1], worksheet.Cells[5, 2]].Merge();
            worksheet.Cells[5, 1].Value = TextDictionary["Name"];
            worksheet.Cells[5, 3].Value = TextDictionary["ModelName"];
            worksheet.Cells[5, 4].Value = TextDictionary["Description"];

            SetColumnHeaderStyle(worksheet.Range[worksheet.Cells[5, 1], worksheet.Cells[5, 4]]);

            int row = 6;
            // The adapter's name goes in column 1 and module names in column 2, giving one level
            // of indentation.
            AddNAOverviewRow(worksheet, row++, na);
            foreach (SolmetorIO expSlot in na.IOExpansionSlot)
            {
                AddIOOverviewRow(worksheet, row++, expSlot);
            }

            // Column 1 of the module rows is merged into one block. Example: three modules fill
            // rows 7 to 9 and row ends at 10, so rows 10-3=7 to 9 are merged. Without modules the
            // range would run from row 6 back to row 5, merging the heading row with the adapter
            // row; the check prevents that.
            if (na.IOExpansionSlot.Any())
            {
                worksheet.Range[worksheet.Cells[row - na.IOExpansionSlot.Count, 1], worksheet.Cells[row - 1, 1]].Merge();
            }

            worksheet.Columns.AutoFit();
            // Fixed widths are set after AutoFit, so column 1 stays a narrow indent and column 2
            // gets the name width.
            worksheet.Columns[1].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet.Columns[2].ColumnWidth = NAME_COLUMN_WIDTH;

            AddWorksheetHeader(worksheet, networkAdapterHeader);
        }
    } // Class
} // Namespace
