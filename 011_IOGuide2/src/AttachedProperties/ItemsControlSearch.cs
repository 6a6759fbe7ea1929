/*
 * Two attached properties drive filtering of an ItemsControl: Filter installs a predicate on its
 * Items view, and SearchValue acts only as a trigger. Whenever SearchValue is set, its coerce
 * callback assigns the control's attached Filter to Items.Filter again, which makes the view
 * re-evaluate its items. The search text is not passed to the predicate, so the predicate has to
 * obtain it by other means.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.AttachedProperties
{
    /// <summary>
    /// ItemsControl検索添付プロパティクラス。
    /// </summary>
    public static class ItemsControlSearch
    {
        /// <summary>
        /// Filter添付プロパティ定義。
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached(
                nameof(FilterProperty).Replace("Property", string.Empty),
                typeof(Predicate<object>),
                typeof(ItemsControlSearch),
                new FrameworkPropertyMetadata(null, OnFilterChanged));

        /// <summary>
        /// Filter添付プロパティ取得。
        /// </summary>
        public static Predicate<object> GetFilter(DependencyObject obj)
        {
            return (Predicate<object>)obj.GetValue(FilterProperty);
        }

        /// <summary>
        /// Filter添付プロパティ設定。
        /// </summary>
        public static void SetFilter(DependencyObject obj, Predicate<object> value)
        {
            obj.SetValue(FilterProperty, value);
        }

        /// <summary>
        /// SearchValue添付プロパティ定義。
        /// </summary>
        public static readonly DependencyProperty SearchValueProperty =
            DependencyProperty.RegisterAttached(
                nameof(SearchValueProperty).Replace("Property", string.Empty),
                typeof(string),
                typeof(ItemsControlSearch),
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
        /// Filter添付プロパティ変更通知ハンドラ。
        /// </summary>
        private static void OnFilterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is ItemsControl view)
            {
                // Applies the new predicate directly to the Items view. A null value removes
                // filtering, so every item is shown.
                view.Items.Filter = (Predicate<object>)e.NewValue;
            }
        }

        /// <summary>
        /// SearchValue添付プロパティ強制値変換通知ハンドラ。
        /// </summary>
        private static object OnCoerceSearchValue(DependencyObject obj, object baseValue)
        {
            if (obj is ItemsControl view)
            {
                // Reads the Filter currently attached to the same control. If none is attached,
                // this assigns null and leaves the items unfiltered.
                view.Items.Filter = GetFilter(view);
            }
            // The value is returned unchanged; the coerce callback serves only as a hook that
            // fires when SearchValue is set.
            return baseValue;
        }
    }
}
