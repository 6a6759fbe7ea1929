/*
 * Attached properties that let a binding drive a RichTextBox's content. Setting Table replaces
 * every block of the current document with that one table, and setting Document swaps in a whole
 * FlowDocument. Both change callbacks act only when the target is a RichTextBox; on any other
 * element the value is just stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using IOGuide2.Extensions;

namespace IOGuide2.AttachedProperties
{
    internal class RichTextBoxHelper
    {
        public static readonly DependencyProperty TableProperty;
        public static readonly DependencyProperty DocumentProperty;

        static RichTextBoxHelper()
        {
            // Table binds two-way by default, so a binding that gives no Mode still writes back to
            // its source.
            TableProperty = DependencyProperty.RegisterAttached(
                "Table",
                typeof(Table),
                typeof(RichTextBoxHelper),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTableChanged)) { BindsTwoWayByDefault = true }
            );

            DocumentProperty = DependencyProperty.RegisterAttached(
                "Document",
                typeof(FlowDocument),
                typeof(RichTextBoxHelper),
                new PropertyMetadata(null, new PropertyChangedCallback(OnDocumentChanged))
            );
        }

        public static Table GetTable(DependencyObject obj)
        {
            return (Table)obj.GetValue(TableProperty);
        }

        public static void SetTable(DependencyObject obj, Table value)
        {
            obj.SetValue(TableProperty, value);
        }

        public static FlowDocument GetDocument(DependencyObject obj)
        {
            return (FlowDocument)obj.GetValue(DocumentProperty);
        }

        public static void SetDocument(DependencyObject obj, FlowDocument value)
        {
            obj.SetValue(DocumentProperty, value);
        }

        public static void OnTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextBox richTextBox)
            {
                // Blocks are cleared before the new value is checked, so setting Table to null
                // leaves an empty document rather than the previous table.
                richTextBox.Document.Blocks.Clear();

                if (e.NewValue is Table table)
                {
                    // Column 0 is fitted before the table is added to the document.
                    table.AutoFitColumn(0);
                    richTextBox.Document.Blocks.Add(table);
                }
            }
        }

        public static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextBox richTextBox)
            {
                if (e.NewValue is FlowDocument document)
                {
                    // A FlowDocument can belong to only one RichTextBox at a time, so the same
                    // document instance should not be bound to two of them.
                    richTextBox.Document = document;
                }
                else
                {
                    // A null value gets a fresh empty document, so the RichTextBox is never left
                    // without one.
                    richTextBox.Document = new FlowDocument();
                }
            }
        }
    }
}
