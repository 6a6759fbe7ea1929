/*
 * Stand-in for the spreadsheet application's automation interface (Microsoft.Office.Interop.Excel), which is not
 * served and needs the application installed. The members IOGuide2's ExcelService calls hand on to ClosedXML, so
 * an export writes a real .xlsx file: an application object makes workbooks (each starting with one sheet, as the
 * application's do), and ranges address cells, spans of cells and whole columns with 1-based indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Hands the Excel automation calls on to ClosedXML, so nothing is started or shown and every
    /// save writes an .xlsx file; most arguments that Excel would honour are ignored, as noted
    /// where they are.
    /// </summary>
    public enum XlHAlign
    {
        xlHAlignCenter,
        xlHAlignLeft,
    }

    public enum XlSaveAsAccessMode
    {
        xlExclusive,
    }

    public class Application
    {
        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public double StandardFontSize { get; set; } = 11;

        public string StandardFont { get; set; } = "Calibri";

        /// <summary>
        /// Fixed 0 here, where Excel gives the handle of its window.
        /// </summary>
        public int Hwnd => 0;

        public Workbooks Workbooks { get; }

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        /// <summary>
        /// Does nothing here, where Excel's Quit closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        private readonly Application _application;

        internal Workbooks(Application application)
        {
            _application = application;
        }

        /// <summary>
        /// Template is ignored, so each workbook starts with one empty sheet.
        /// </summary>
        public Workbook Add(object Template = null)
        {
            var workbook = new XLWorkbook();
            workbook.Style.Font.FontSize = _application.StandardFontSize;
            workbook.Style.Font.FontName = _application.StandardFont;
            workbook.Worksheets.Add("Sheet1");
            return new Workbook(workbook);
        }
    }

    public class Workbook
    {
        internal XLWorkbook XL { get; }

        public Sheets Worksheets { get; }

        internal Workbook(XLWorkbook workbook)
        {
            XL = workbook;
            Worksheets = new Sheets(this);
        }

        /// <summary>
        /// Only Filename counts; the format, passwords and access mode are ignored.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlExclusive,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            XL.SaveAs((string)Filename);
        }

        /// <summary>
        /// Never saves, whatever SaveChanges says, while Excel saves first when it is true.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            XL.Dispose();
        }
    }

    public class Sheets
    {
        private readonly Workbook _workbook;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => _workbook.XL.Worksheets.Count;

        public Worksheet this[object index] => new Worksheet(_workbook.XL.Worksheet(Convert.ToInt32(index)));

        /// <summary>
        /// Adds a sheet after <paramref name="After"/> (or at the end) and returns it.
        /// </summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var position = After is Worksheet after ? after.XL.Position + 1 : _workbook.XL.Worksheets.Count + 1;
            var name = "Sheet" + (_workbook.XL.Worksheets.Count + 1);
            while (_workbook.XL.Worksheets.Contains(name))
            {
                name += "_";
            }
            return new Worksheet(_workbook.XL.Worksheets.Add(name, position));
        }
    }

    public class Worksheet
    {
        internal IXLWorksheet XL { get; }

        internal Worksheet(IXLWorksheet worksheet)
        {
            XL = worksheet;
        }

        public string Name
        {
            get => XL.Name;
            set => XL.Name = value;
        }

        /// <summary>
        /// All cells; <c>Cells[row, column]</c> is one cell.
        /// </summary>
        public Range Cells => new Range(XL, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, false);

        /// <summary>
        /// All columns; <c>Columns[column]</c> is one whole column.
        /// </summary>
        public Range Columns => new Range(XL, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, true);

        /// <summary>
        /// <c>Range[cell1, cell2]</c> is the span from one cell to the other.
        /// </summary>
        public Range Range => Cells;

        public Shapes Shapes => new Shapes(XL);

        public void Delete() => XL.Delete();
    }

    public class Shapes
    {
        private readonly IXLWorksheet _worksheet;

        internal Shapes(IXLWorksheet worksheet)
        {
            _worksheet = worksheet;
        }

        /// <summary>
        /// LinkToFile and SaveWithDocument are ignored, and the picture is always embedded.
        /// </summary>
        public void AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
        {
            _worksheet.AddPicture(Filename).MoveTo((int)Left, (int)Top).WithSize((int)Width, (int)Height);
        }
    }

    public class Range : IEnumerable
    {
        private readonly IXLWorksheet _worksheet;
        private readonly int _row1, _column1, _row2, _column2;
        private readonly bool _isColumns;

        internal Range(IXLWorksheet worksheet, int row1, int column1, int row2, int column2, bool isColumns)
        {
            _worksheet = worksheet;
            (_row1, _column1, _row2, _column2, _isColumns) = (row1, column1, row2, column2, isColumns);
        }

        private IXLRange XL => _worksheet.Range(_row1, _column1, _row2, _column2);

        /// <summary>
        /// On a whole-sheet range only the used columns are touched, so ColumnWidth there leaves
        /// empty columns as they are, unlike Excel.
        /// </summary>
        private IEnumerable<IXLColumn> XLColumns => _column2 == XLHelper.MaxColumnNumber
            ? _worksheet.ColumnsUsed() : Enumerable.Range(_column1, _column2 - _column1 + 1).Select(_worksheet.Column);

        private IXLStyle Style => _isColumns ? _worksheet.Columns(_column1, _column2).Style : XL.Style;

        /// <summary>
        /// Two ranges give the span from the first's top left to the second's bottom right; on columns one index gives
        /// that column; else a row and a column, relative to this range, give a cell.
        /// </summary>
        public dynamic this[object index1, object index2 = null]
        {
            get
            {
                if (index1 is Range first && index2 is Range last)
                {
                    return new Range(_worksheet, first._row1, first._column1, last._row2, last._column2, false);
                }
                if (_isColumns)
                {
                    var column = _column1 + Convert.ToInt32(index1) - 1;
                    return new Range(_worksheet, _row1, column, _row2, column, true);
                }
                var row = _row1 + Convert.ToInt32(index1) - 1;
                var cell = _column1 + Convert.ToInt32(index2) - 1;
                return new Range(_worksheet, row, cell, row, cell, false);
            }
            set => ((Range)this[index1, index2]).Value = value;
        }

        public object Value
        {
            // Always text here, where Excel gives the cell's number, text, boolean or date.
            get => XL.FirstCell().Value.ToString();
            set => XL.Value = value is null ? Blank.Value : value is Enum ? value.ToString() : XLCellValue.FromObject(value);
        }

        /// <summary>
        /// Same as Value here, while Excel's Value2 gives dates and currency as plain numbers.
        /// </summary>
        public object Value2
        {
            get => Value;
            set => Value = value;
        }

        public XlHAlign HorizontalAlignment
        {
            set => Style.Alignment.Horizontal = value == XlHAlign.xlHAlignCenter ? XLAlignmentHorizontalValues.Center : XLAlignmentHorizontalValues.Left;
        }

        public double ColumnWidth
        {
            set
            {
                foreach (var column in XLColumns)
                {
                    column.Width = value;
                }
            }
        }

        public Font Font => new Font(XL.Style.Font);

        public Interior Interior => new Interior(XL.Style.Fill);

        public Range EntireRow => new Range(_worksheet, _row1, 1, _row2, XLHelper.MaxColumnNumber, false);

        public double RowHeight
        {
            set
            {
                for (int row = _row1; row <= _row2; row++)
                {
                    _worksheet.Row(row).Height = value;
                }
            }
        }

        public Range Cells => this;

        public void Merge() => XL.Merge();

        public void AutoFit()
        {
            foreach (var column in XLColumns)
            {
                column.AdjustToContents();
            }
        }

        public void BorderAround2() => XL.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

        public IEnumerator GetEnumerator()
        {
            for (int row = _row1; row <= _row2; row++)
            {
                for (int column = _column1; column <= _column2; column++)
                {
                    yield return new Range(_worksheet, row, column, row, column, false);
                }
            }
        }
    }

    public class Font
    {
        private readonly IXLFont _font;

        internal Font(IXLFont font)
        {
            _font = font;
        }

        public bool Bold
        {
            set => _font.Bold = value;
        }

        public double Size
        {
            set => _font.FontSize = value;
        }
    }

    public class Interior
    {
        private readonly IXLFill _fill;

        internal Interior(IXLFill fill)
        {
            _fill = fill;
        }

        /// <summary>
        /// An OLE colour: 0x00BBGGRR.
        /// </summary>
        public int Color
        {
            set => _fill.BackgroundColor = XLColor.FromArgb(value & 0xFF, (value >> 8) & 0xFF, (value >> 16) & 0xFF);
        }
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse,
        msoCTrue,
    }
}
