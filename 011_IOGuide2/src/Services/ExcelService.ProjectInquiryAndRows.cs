/*
 * Writes the project-wide inquiry sheet and holds the row helpers the other sheets share. Header
 * rows get a common style, and overview rows put adapter and module names in different columns.
 * The address map and parameter helpers take the row by reference and advance it once for every
 * row they write, so afterwards a caller finds the next free row in its own variable. A row's
 * nesting level decides which column its name goes in.
 */
using Common.SolmetorParam;
using IOGuide2.AppResources;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using Microsoft.Office.Interop.Excel;
using System.Linq;

namespace IOGuide2.Services
{
    /// <summary>
    /// ProjectをExcelで出力するサービス
    /// </summary>
    public partial class ExcelService : DocumentService<Workbook>, IExcelService
    {
        protected override void ProjectInquiryPage(Workbook workbook, Project project)
        {
            var header = GetProjectInquiryHeader();
            var worksheet = AddWorksheet(workbook, header);

            // 初期設定
            worksheet.Columns[1].HorizontalAlignment = XlHAlign.xlHAlignCenter;
            worksheet.Columns[2].HorizontalAlignment = XlHAlign.xlHAlignCenter;

            worksheet.Cells[2, 1] = TextDictionary["ModelName"];
            worksheet.Cells[2, 2] = TextDictionary["Quantity"];
            worksheet.Cells[2, 3] = TextDictionary["Description"];
            SetColumnHeaderStyle(worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[2, 3]]);

            // 全体
            var row = 3;
            // Same layout as the per-adapter inquiry sheet, but filled from the items for the
            // whole project.
            foreach (var inquiryItem in SolutionManager.This.GetInquiryItems(project))
            {
                worksheet.Cells[row, 1] = inquiryItem.ModelName;
                worksheet.Cells[row, 2] = inquiryItem.RawValue;
                worksheet.Cells[row, 3] = inquiryItem.Description;

                row++;
            }

            //列幅の自動調整
            worksheet.Columns.AutoFit();
            worksheet.Columns[3].ColumnWidth = DESC_COLUMN_WIDTH;

            AddWorksheetHeader(worksheet, header);
        }

        /// <summary>
        /// テーブルのヘッダの設定を行います。
        /// </summary>
        /// <param name="range"></param>
        private void SetColumnHeaderStyle(Range range)
        {
            range.Font.Bold = true;
            // The row height applies to the whole row, not just the given cells.
            range.EntireRow.RowHeight = COLUMN_HEADER_HEIGHT;
            range.Interior.Color = COLUMN_HEADER_COLOR;
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        }

        /// <summary>
        /// 指定セルに罫線を引きます。
        /// </summary>
        private void SetBorderAround(Range range)
        {
            // Each cell gets its own border, so a range shows an inner grid rather than a single
            // outline.
            foreach (Range cell in range.Cells)
                cell.BorderAround2();
        }

        /// <summary>
        /// NAのOverviewに行を追加する
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="row"></param>
        /// <param name="na"></param>
        private void AddNAOverviewRow(Worksheet worksheet, int row, SolmetorNA na)
        {
            // Column 2 stays empty here because module rows use it for their names, which indents
            // them under the adapter.
            worksheet.Cells[row, 1] = GetModuleName(na);
            worksheet.Cells[row, 3] = na.ModelName;
            worksheet.Cells[row, 4] = na.Description;
        }

        /// <summary>
        /// IOのOverviewに行を追加する
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="row"></param>
        /// <param name="io"></param>
        private void AddIOOverviewRow(Worksheet worksheet, int row, SolmetorIO io)
        {
            worksheet.Cells[row, 2] = GetModuleName(io);
            worksheet.Cells[row, 3] = io.ModelName;
            worksheet.Cells[row, 4] = io.Description;
        }

        /// <summary>
        /// AddressMapのI/Oに行を追加する
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="image"></param>
        /// <param name="row"></param>
        private void AddAddressMapIODataRow(Range cells, IOImage image, ref int row)
        {
            // Image row: the name goes in column 3, one level under the module, and the channel
            // type in column 5.
            cells[row, 3].Value = image.DisplayName;
            cells[row, 5].Value = image.GetChannelType();

            // The word address goes to column 7 for an input image and column 8 for an output
            // image; an image of neither type gets no address. One row per channel then follows.
            if (image is InputImage)
                cells[row, 7].Value = image.WordAddress;
            else if (image is OutputImage)
                cells[row, 8].Value = image.WordAddress;

            row++;

            foreach (var channel in image.Children.Cast<ICommParam>())
                AddAddressMapChannelRow(cells, image, channel, ref row);
        }

        /// <summary>
        /// AddressMapのChannelに行を追加する
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="image"></param>
        /// <param name="channel"></param>
        /// <param name="row"></param>
        private void AddAddressMapChannelRow(Range cells, IOImage image, ICommParam channel, ref int row)
        {
            // AddressList is read at the channel's position in Children, so the two lists must
            // stay in the same order, and IndexOf finds the first match. The relative address
            // combined with the image's base Address gives the channel's word address.
            var index = image.Children.IndexOf(channel);
            var relAdd = image.AddressList[index];
            var wordAdd = IOImage.GetWordAddress(image.Address, relAdd);

            cells[row, 4].Value = channel.Name;
            cells[row, 5].Value = image.GetChannelType();
            // The channel column shows the zero-based position in Children.
            cells[row, 6].Value = index;

            if (image is InputImage)
                cells[row, 7].Value = wordAdd;
            else if (image is OutputImage)
                cells[row, 8].Value = wordAdd;

            row++;
        }

        /// <summary>
        /// ModuleParameterから必要な行を出力する
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="na"></param>
        /// <param name="row"></param>
        private void AddParameterNARow(Range cells, SolmetorNA na, ref int row)
        {
            // The adapter name goes in column 1, the adapter parameters at level 2, and then each
            // module's block.
            cells[row, 1].Value = GetModuleName(na);
            row++;

            foreach (var param in na.Parameters)
                AddParameterRow(cells, param, 2, ref row);

            foreach (var io in na.IOExpansionSlot)
                AddIOParameterRow(cells, io, ref row);
        }

        /// <summary>
        /// ModuleParameterから必要な行を出力する
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="io"></param>
        /// <param name="row"></param>
        private void AddIOParameterRow(Range cells, SolmetorIO io, ref int row)
        {
            cells[row, 2].Value = GetModuleName(io);
            row++;

            // A module with null Parameters still gets its name row, just no parameter rows.
            if (io.Parameters != null)
            {
                foreach (var param in io.Parameters.Children.Cast<ICommParam>())
                {
                    // This filter matches the one in AddParameterRow, so a parameter passes under
                    // the same rule in both places.
                    if (param.IsEditable || param is IOSizeParam)
                        AddParameterRow(cells, param, 3, ref row);
                }
            }
        }

        /// <summary>
        /// ModuleParameterから必要な行を出力する
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="param"></param>
        /// <param name="level"></param>
        /// <param name="row"></param>
        private void AddParameterRow(Range cells, ICommParam param, int level, ref int row)
        {
            // && binds tighter than ||, so the test is (not null and editable) or IOSizeParam. A
            // null parameter fails both parts and is skipped, while an IOSizeParam is written even
            // when not editable.
            if (param != null && param.IsEditable || param is IOSizeParam)
            {
                // The level is the name column: 2 for adapter parameters and 3 for module
                // parameters. The value always goes to column 4.
                cells[row, level].Value = param.Name;

                // Enum parameters show ProjectEnumValue. Others show ProjectValue as text, or null
                // when there is no value.
                if (param.Representation == Common.SolmetorParam.Enumerations.Representation.Enum)
                    cells[row, 4].Value = param.ProjectEnumValue;
                else
                    cells[row, 4].Value = param.ProjectValue?.ToString();

                // The row advances only for written parameters, so skipped ones leave no blank
                // lines.
                row++;
            }
        }
    }
}
