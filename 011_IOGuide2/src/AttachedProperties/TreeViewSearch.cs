/*
 * Filters and highlights a TreeView through two attached properties, SearchValue and
 * CaseSensitive, using their coerce callbacks as change hooks so that setting either one runs a
 * search. A search walks every generated container depth first. It expands each item and forces
 * layout so that child containers exist, collapses items whose header and descendants all miss,
 * and rebuilds each header's text with matching parts highlighted. A null SearchValue is searched
 * as an empty string, which matches everything. Changing CaseSensitive triggers a search only when
 * SearchValue is already a string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IOGuide2.Core.Extensions;

namespace IOGuide2.AttachedProperties
{
    /// <summary>
    /// TreeView検索添付プロパティクラス。
    /// </summary>
    public static class TreeViewSearch
    {
        /// <summary>
        /// CaseSensitive添付プロパティ定義。
        /// </summary>
        public static readonly DependencyProperty CaseSensitiveProperty =
            DependencyProperty.RegisterAttached(
                "CaseSensitive",
                typeof(bool),
                typeof(TreeViewSearch),
                new FrameworkPropertyMetadata(true, null, OnCoerceCaseSensitive));

        /// <summary>
        /// SearchValue添付プロパティ定義。
        /// </summary>
        public static readonly DependencyProperty SearchValueProperty =
            DependencyProperty.RegisterAttached(
                "SearchValue",
                typeof(string),
                typeof(TreeViewSearch),
                new FrameworkPropertyMetadata(null, null, OnCoerceSearchValue));

        /// <summary>
        /// SearchValue添付プロパティ取得。
        /// </summary>
        public static string GetSearchValue(DependencyObject obj)
        {
            return (string)obj.GetValue(SearchValueProperty);
        }

        /// <summary>
        /// SearchValue添付プロパティ設定。
        /// </summary>
        public static void SetSearchValue(DependencyObject obj, string value)
        {
            obj.SetValue(SearchValueProperty, value);
        }

        /// <summary>
        /// CaseSensitive添付プロパティ取得。
        /// </summary>
        public static bool GetCaseSensitive(DependencyObject obj)
        {
            return (bool)obj.GetValue(CaseSensitiveProperty);
        }

        /// <summary>
        /// CaseSensitive添付プロパティ設定。
        /// </summary>
        public static void SetCaseSensitive(DependencyObject obj, bool value)
        {
            obj.SetValue(CaseSensitiveProperty, value);
        }

        /// <summary>
        /// CaseSensitive添付プロパティ強制値変換通知ハンドラ。
        /// </summary>
        private static object OnCoerceCaseSensitive(DependencyObject d, object baseValue)
        {
            if (d is TreeView treeView)
            {
                if (baseValue is bool value)
                {
                    // If no SearchValue has been set yet, it is null, this check fails, and no
                    // search runs.
                    if (treeView.GetValue(SearchValueProperty) is string searchValue)
                    {
                        SearchTreeView(treeView, searchValue, value);
                    }
                }
            }
            return baseValue;
        }

        /// <summary>
        /// SearchValue添付プロパティ強制値変換通知ハンドラ。
        /// </summary>
        private static object OnCoerceSearchValue(DependencyObject d, object baseValue)
        {
            if (d is TreeView treeView)
            {
                // Lets null through so that clearing the search box still runs a pass that makes
                // every item visible again.
                if (baseValue is string or null)
                {
                    if (treeView.GetValue(CaseSensitiveProperty) is bool caseSensitive)
                    {
                        SearchTreeView(treeView, (string)baseValue ?? string.Empty, caseSensitive);
                    }
                }
            }
            return baseValue;
        }

        /// <summary>
        /// TreeViewを検索するメソッド。
        /// </summary>
        private static void SearchTreeView(TreeView treeView, string searchValue, bool caseSensitive)
        {
            if (treeView is null)
            {
                return;
            }

            for (int i = 0; i < treeView.ItemContainerGenerator.Items.Count; i++)
            {
                // ContainerFromIndex returns null for items whose containers have not been
                // generated. Those items are skipped and keep their previous visibility.
                if (treeView.ItemContainerGenerator.ContainerFromIndex(i) is TreeViewItem item)
                {
                    TreeViewItemSearch(item, searchValue, caseSensitive);
                }
            }
        }

        /// <summary>
        /// TreeViewItemを再帰的に検索するメソッド。
        /// </summary>
        private static bool TreeViewItemSearch(TreeViewItem item, string searchValue, bool caseSensitive)
        {
            if (item is null)
            {
                return false;
            }

            var hit = false;
            var hasChildHit = false;

            // Expanding and then calling UpdateLayout forces the child containers to be generated
            // before the loop below. Without this, children of collapsed items would return null
            // and never be searched. Every visited item is left expanded, even after the search is
            // cleared.
            item.IsExpanded = true;
            item.UpdateLayout();

            // Children are processed before the item's own header, and the loop does not stop at
            // the first hit, because every child needs its own visibility set. A hit in any child
            // keeps this parent visible even when its own header misses.
            for (var i = 0; i < item.ItemContainerGenerator.Items.Count; i++)
            {
                if (item.ItemContainerGenerator.ContainerFromIndex(i) is TreeViewItem { } x)
                {
                    if (TreeViewItemSearch(x, searchValue, caseSensitive))
                    {
                        hasChildHit = true;
                    }
                }
            }

            // The header must contain a TextBlock named HeaderTextBlock. An item without one
            // cannot match by itself and stays visible only if a descendant matches.
            var textBlock = item.FindChild<TextBlock>("HeaderTextBlock");
            if (textBlock is not null)
            {
                HighlightTextBlock(textBlock, searchValue, caseSensitive);
                if (textBlock.Text.Contains(searchValue, caseSensitive))
                {
                    hit = true;
                }
            }

            // Collapsed removes the item from layout entirely, so hidden items take up no space in
            // the tree.
            if (hit || hasChildHit)
            {
                item.Visibility = Visibility.Visible;
            }
            else
            {
                item.Visibility = Visibility.Collapsed;
            }
            return hit || hasChildHit;
        }

        /// <summary>
        /// TextBlockをハイライトするメソッド。
        /// </summary>
        private static void HighlightTextBlock(TextBlock textBlock, string searchValue, bool caseSensitive)
        {
            try
            {
                if (textBlock is null)
                {
                    return;
                }

                // The plain header text is taken from the TextBlock's DataContext, not from Text,
                // because Text has already been split into runs by earlier searches. A DataContext
                // that is not a string makes the cast throw, and the catch block below handles
                // that case.
                var trimText = (string)textBlock.DataContext;
                // An empty search restores the header as a single plain run.
                if (string.IsNullOrEmpty(searchValue))
                {
                    textBlock.Inlines.Clear();
                    textBlock.Inlines.Add(trimText);
                    return;
                }

                var hightlightBrush = new SolidColorBrush(Color.FromRgb(0xd0, 0xf7, 0xff));

                // A piece is highlighted only when it equals the whole search text. For example,
                // with a case-insensitive search for "in", the piece "In" counts as a match, but a
                // piece such as "Input" does not.
                var splitText = trimText.Split(searchValue, caseSensitive);
                textBlock.Inlines.Clear();
                foreach (var text in splitText)
                {
                    var run = new Run(text);
                    bool isMatch;
                    if (caseSensitive)
                    {
                        isMatch = text == searchValue;
                    }
                    else
                    {
                        // ToLower uses the current culture, so case-insensitive matching follows
                        // that culture's casing rules.
                        isMatch = text.ToLower() == searchValue.ToLower();
                    }
                    if (isMatch)
                    {
                        run.Background = hightlightBrush;
                        run.Foreground = Brushes.Black;
                    }
                    textBlock.Inlines.Add(run);
                }
            }
            catch
            {
                // On any failure, the header is rebuilt from its current Text as one unhighlighted
                // run.
                var trimText = textBlock.Text;
                textBlock.Inlines.Clear();
                textBlock.Inlines.Add(trimText);
            }
        }
    }
}
