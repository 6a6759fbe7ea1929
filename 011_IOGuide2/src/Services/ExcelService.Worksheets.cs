/*
 * Worksheet helpers for the Excel export. They append a named sheet after the last one and write a
 * bold 14.5-point header into cell A1. They also embed a rendered NA list view image by writing it
 * to a temporary PNG file that Excel inserts as a picture.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using System.Linq;
using IOGuide2.Models;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Services
{
    public partial class ExcelService : DocumentService<Workbook>, IExcelService
    {
        private Worksheet AddWorksheet(Workbook workbook, string header)
        {
            var worksheet = (Worksheet)workbook.Worksheets.Add(After: workbook.Worksheets[workbook.Worksheets.Count]);
            // Excel rejects sheet names that duplicate another sheet or exceed 31 characters, so
            // header must meet those limits.
            worksheet.Name = header;

            return worksheet;
        }

        private void AddWorksheetHeader(Worksheet worksheet, string header)
        {
            var mergedCells = worksheet.Cells[1, 1] as Range;
            mergedCells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            mergedCells.Value2 = header;
            mergedCells.Font.Bold = true;
            mergedCells.Font.Size = 14.5;
        }

        private void AddNAListViewImage(Worksheet worksheet, SolmetorNA na)
        {
            var bitmap = GetNAListViewImage(na);
            using (var memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, ImageFormat.Png);
                memoryStream.Position = 0;
                var bytes = memoryStream.ToArray();
                var tempPath = Path.Combine(Path.GetTempPath(), @"tempImage.png");
                File.WriteAllBytes(tempPath, bytes);
                // Not linked but saved with the document, so the temp file can be deleted right
                // after; placed at the sheet's top-left at the bitmap's pixel size.
                worksheet.Shapes.AddPicture(tempPath, MsoTriState.msoFalse, MsoTriState.msoCTrue, 0, 0, bitmap.Width, bitmap.Height);
                File.Delete(tempPath);
            }
        }
    }
}
