/*
 * Renders the validation flags of an enum value into a TextBlock as coloured text. Any change to
 * Prefix, Separator, LineBreak or EnumValue rebuilds the whole Inlines collection from the current
 * values of all four. The language manager supplies key/text pairs for the enum. Each text gets
 * the prefix, every entry except the last gets the separator, and an entry with a manual link
 * becomes a Hyperlink. Links with the usermanual scheme are handled here by opening the manual
 * window; other schemes are not handled in this class.
 */
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.ValueConverters;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace IOGuide2.AttachedProperties
{
    /// <summary>
    /// モジュール検証フォーマッター添付プロパティクラス。
    /// </summary>
    public static class ModuleValidationFormatter
    {
        /// <summary>
        /// 接頭辞添付プロパティ。
        /// </summary>
        public static readonly DependencyProperty PrefixProperty =
            DependencyProperty.RegisterAttached(
                nameof(PrefixProperty).Replace("Property", string.Empty),
                typeof(string),
                typeof(ModuleValidationFormatter),
                new PropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// 接頭辞添付プロパティ取得。
        /// </summary>
        public static string GetPrefix(DependencyObject obj)
        {
            return (string)obj.GetValue(PrefixProperty);
        }

        /// <summary>
        /// 接頭辞添付プロパティ設定。
        /// </summary>
        public static void SetPrefix(DependencyObject obj, string value)
        {
            obj.SetValue(PrefixProperty, value);
        }

        /// <summary>
        /// 区切り文字列添付プロパティ。
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty =
            DependencyProperty.RegisterAttached(
                nameof(SeparatorProperty).Replace("Property", string.Empty),
                typeof(string),
                typeof(ModuleValidationFormatter),
                new PropertyMetadata(", ", OnValueChanged));

        /// <summary>
        /// 区切り文字列添付プロパティ取得。
        /// </summary>
        public static string GetSeparator(DependencyObject obj)
        {
            return (string)obj.GetValue(SeparatorProperty);
        }

        /// <summary>
        /// 区切り文字列添付プロパティ設定。
        /// </summary>
        public static void SetSeparator(DependencyObject obj, string value)
        {
            obj.SetValue(SeparatorProperty, value);
        }

        /// <summary>
        /// 改行添付プロパティ。
        /// </summary>
        public static readonly DependencyProperty LineBreakProperty =
              DependencyProperty.RegisterAttached(
                  nameof(LineBreakProperty).Replace("Property", string.Empty),
                  typeof(bool),
                  typeof(ModuleValidationFormatter),
                  new PropertyMetadata(false, OnValueChanged));

        /// <summary>
        /// 改行添付プロパティ取得。
        /// </summary>
        public static bool GetLineBreak(DependencyObject obj)
        {
            return (bool)obj.GetValue(LineBreakProperty);
        }

        /// <summary>
        /// 改行添付プロパティ設定。
        /// </summary>
        public static void SetLineBreak(DependencyObject obj, bool value)
        {
            obj.SetValue(LineBreakProperty, value);
        }

        /// <summary>
        /// Supplies the value whose flags are listed. It is typed as Enum so that any enum type can
        /// be attached, and a null value is passed to the language manager as it is.
        /// </summary>
        public static readonly DependencyProperty EnumValueProperty =
            DependencyProperty.RegisterAttached(
                nameof(EnumValueProperty).Replace("Property", string.Empty),
                typeof(Enum),
                typeof(ModuleValidationFormatter),
                new PropertyMetadata(null, OnValueChanged));

        public static void SetEnumValue(DependencyObject element, Enum value)
        {
            element.SetValue(EnumValueProperty, value);
        }

        public static Enum GetEnumValue(DependencyObject element)
        {
            return (Enum)element.GetValue(EnumValueProperty);
        }

        /// <summary>
        /// テキストブロック更新通知ハンドラ。
        /// </summary>
        private static void UpdateTextBlock(TextBlock textBlock)
        {
            var prefix = GetPrefix(textBlock);
            var enumValue = GetEnumValue(textBlock);
            var lineBreak = GetLineBreak(textBlock);
            var separator = GetSeparator(textBlock);

            // Clears existing inlines first, so repeated property changes replace the text instead
            // of appending to it. If the lookup below returns null, the TextBlock ends up empty.
            textBlock.Inlines.Clear();

            var dictionary = SingletonBase<LanguageManager>.This.GetModuleValidationFlags(enumValue);
            if (dictionary != null)
            {
                foreach (var item in dictionary)
                {
                    // Each entry is compared with dictionary.Last(), which walks the collection
                    // again on every pass, so the cost grows with the square of the entry count.
                    var laslItem = item.Equals(dictionary.Last());
                    // Example: with prefix "- ", separator ", " and entries A and B, the runs read
                    // "- A, " and "- B". The last entry never gets a separator.
                    var text = prefix + item.Value;
                    if (!laslItem)
                    {
                        text += separator;
                    }

                    var run = new Run(text);
                    var brush = ValidationLevelBrushConveter.GetSolidColorBrush(item.Key.GetValidationLevel());
                    // The run's foreground is set only for a non-default brush, so entries at the
                    // default level keep the colour inherited from the TextBlock.
                    if (ReferenceEquals(brush, ValidationLevelBrushConveter.DefaultBrush) != true)
                    {
                        run.Foreground = brush;
                    }

                    var manualHyperlink = SingletonBase<LanguageManager>.This.GetEnumValueManualHyperlink(item.Key);
                    if (manualHyperlink != null)
                    {
                        var hyperlink = new Hyperlink(run);
                        // The Hyperlink receives the brush even when it is the default one, so the
                        // link shows the same colour that was chosen for its level.
                        hyperlink.Foreground = brush;
                        hyperlink.NavigateUri = manualHyperlink.Uri;
                        // Every rebuild creates new Hyperlink objects. The handler is attached to
                        // each new link, and the cleared ones are discarded together with their
                        // handlers.
                        hyperlink.RequestNavigate += OnHyperlinkRequestNavigate;

                        textBlock.Inlines.Add(hyperlink);
                    }
                    else
                    {
                        textBlock.Inlines.Add(run);
                    }

                    // A LineBreak goes only between entries, never after the last one. When
                    // LineBreak is true, the separator and the line break both appear.
                    if (laslItem != true && lineBreak == true)
                    {
                        textBlock.Inlines.Add(new LineBreak());
                    }
                }
            }
        }

        /// <summary>
        /// 添付プロパティ変更通知ハンドラ。
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Values set on anything other than a TextBlock are stored but never rendered.
            if (d is TextBlock textBlock)
            {
                UpdateTextBlock(textBlock);
            }
        }
        /// <summary>
        /// リクエストナビゲートイベントハンドラ。
        /// </summary>
        private static void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var uri = e.Uri;
            if (uri is not null)
            {
                // System.Uri reports the scheme in lowercase, so this comparison also matches a
                // link written as "UserManual:".
                if (uri.Scheme == "usermanual")
                {
                    // Decodes percent escapes, turning %20 into a space, before the path is passed
                    // to the manual window.
                    var path = Uri.UnescapeDataString(uri.LocalPath);
                    SingletonBase<AppManager>.This.OpenUserManualWindow(path);
                    // Marking the event handled stops any further handling of this navigation
                    // request.
                    e.Handled = true;
                }
            }
        }
    }
}
