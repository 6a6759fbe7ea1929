/*
 * Sizes a flow-document table column to the width of its widest cell text.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IOGuide2.Extensions
{
    static class TableExtensions
    {
        /// <summary>
        /// Measures the cell at this index in each row of the first row group only, keeps the
        /// largest width and adds 20 units of padding; cell widths 80 and 120 give a column width
        /// of 140. Any failure, such as a missing row group or an index past a row's cells, is
        /// swallowed and leaves the width unchanged.
        /// </summary>
        public static void AutoFitColumn(this Table table, int column)
        {
            try
            {
                var columns = table.Columns;
                var rows    = table.RowGroups[0].Rows;
                var width   = 0d;

                foreach (var row in rows)
                {
                    var cell = row.Cells[column];
                    var w    = GetDesiredWidth(new TextRange(cell.ContentStart, cell.ContentEnd));
                    if (width < w)
                        width = w;
                }
                columns[column].Width = new GridLength(width + 20);
            }
            catch { }
        }

        /// <summary>
        /// Lays out the range text with the range's font family, style, weight and size and returns
        /// the measured width. Mixed formatting within the range yields unset property values,
        /// which make the casts throw; AutoFitColumn then catches the exception.
        /// </summary>
        private static double GetDesiredWidth(TextRange textRange)
            => new FormattedText(
                textRange.Text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    textRange.GetPropertyValue(
                        TextElement.FontFamilyProperty)    as FontFamily,
                        (FontStyle  )textRange.GetPropertyValue(TextElement.FontStyleProperty),
                        (FontWeight )textRange.GetPropertyValue(TextElement.FontWeightProperty),
                        FontStretches.Normal),
                (double)textRange.GetPropertyValue(TextElement.FontSizeProperty), 
                Brushes.Black,
                null,
                TextFormattingMode.Display,
                1           // Default pixels per DIP(device-independent pixel)
                ).Width;

    }
}
