/*
 * Writes one adapter's address map sheet. It has a header row and an adapter row; then, for each
 * expansion module, a module row followed by its input and output image rows and their channel
 * rows. The row counter is passed by reference through the helpers, so each continues where the
 * previous one stopped. Nesting shows as indentation, with names moving one column right per level
 * across columns 1 to 4.
 */
using System;

using IOGuide2.AppResources;
using IOGuide2.Core;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;

using Microsoft.Office.Interop.Excel;

namespace IOGuide2.Services
{
    public partial class ExcelService : DocumentService<Workbook>, IExcelService
    {
        protected override void AddressMapPage(Workbook workbook, int index, SolmetorNA na)
        {
            var index_header = GetAddressMapHeader(index);
            var worksheet_index = AddWorksheet(workbook, index_header);

            // Columns 5 to 8 hold the type, channel index, input word address and output word
            // address, all centered.
            worksheet_index.Columns[5].HorizontalAlignment = XlHAlign.xlHAlignCenter;
            worksheet_index.Columns[6].HorizontalAlignment = XlHAlign.xlHAlignCenter;
            worksheet_index.Columns[7].HorizontalAlignment = XlHAlign.xlHAlignCenter;
            worksheet_index.Columns[8].HorizontalAlignment = XlHAlign.xlHAlignCenter;

            worksheet_index.Range[worksheet_index.Cells[2, 1], worksheet_index.Cells[2, 4]].Merge();

            worksheet_index.Cells[2, 1].Value = TextDictionary["Name"];
            worksheet_index.Cells[2, 5].Value = TextDictionary["Type"];
            worksheet_index.Cells[2, 6].Value = TextDictionary["Channel"];
            worksheet_index.Cells[2, 7].Value = TextDictionary["InputWord"];
            worksheet_index.Cells[2, 8].Value = TextDictionary["OutputWord"];

            SetColumnHeaderStyle(worksheet_index.Range[worksheet_index.Cells[2, 1], worksheet_index.Cells[2, 8]]);

            worksheet_index.Range[worksheet_index.Cells[3, 1], worksheet_index.Cells[3, 4]].Merge();
            worksheet_index.Cells[3, 1].Value = GetModuleName(na);
            worksheet_index.Cells[3, 5].Value = na.Series;

            // Example: a module whose input image has two channels and no output writes the module
            // in row 4, the image in row 5 and the channels in rows 6 and 7. The next module then
            // starts at row 8.
            var index_row_num = 4;
            foreach (var io in na.IOExpansionSlot)
            {
                worksheet_index.Range[worksheet_index.Cells[index_row_num, 2], worksheet_index.Cells[index_row_num, 4]].Merge();
                worksheet_index.Cells[index_row_num, 2].Value = GetModuleName(io);
                worksheet_index.Cells[index_row_num, 5].Value = io.Series;
                index_row_num++;

                if (io.Input != null)
                {
                    AddAddressMapIODataRow(worksheet_index.Cells, io.Input, ref index_row_num);
                }
                if (io.Output != null)
                {
                    AddAddressMapIODataRow(worksheet_index.Cells, io.Output, ref index_row_num);
                }
            }

            // AutoFit must run before the fixed widths; otherwise it would resize the narrow
            // indent columns 1 to 3 to fit their content.
            worksheet_index.Columns.AutoFit();
            //MEMO: モジュール名欄の幅は固定
            worksheet_index.Columns[1].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet_index.Columns[2].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet_index.Columns[3].ColumnWidth = COLUMN_INDENT_WIDTH;
            worksheet_index.Columns[4].ColumnWidth = NAME_COLUMN_WIDTH;

            AddWorksheetHeader(worksheet_index, index_header);
        }
    }
}
