/*
 * Attached properties that rebuild a TextBlock's inlines whenever its text or hyperlink value
 * changes. Text alone becomes a single Run. A non-empty hyperlink value wraps that Run in a
 * Hyperlink whose URI carries the escaped value under a custom scheme. Clicking it passes the
 * URI's local path to a static callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Common.Controls.AttachedProperties
{
	public static class TextBlockInlineFormatter
	{
		private const string CustomScheme = "custom";

		/// <summary>
		/// Shared by every hyperlink built here; while it is null, clicks do nothing.
		/// </summary>
		public static Action<string> HyperlinkAction { get; set; } = null;

		/// <summary>
		/// Both properties use OnValueChanged, so changing either one rebuilds the inlines from the
		/// current values of both.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(TextBlockInlineFormatter),
			new PropertyMetadata(null, OnValueChanged));

		public static readonly DependencyProperty HyperlinkProperty = DependencyProperty.RegisterAttached("Hyperlink", typeof(string), typeof(TextBlockInlineFormatter),
			new PropertyMetadata(null, OnValueChanged));


		public static string GetText(DependencyObject obj)
		{
			return (string)obj.GetValue(TextProperty);
		}

		public static void SetText(DependencyObject obj, string value)
		{
			obj.SetValue(TextProperty, value);
		}

		public static string GetHyperlink(DependencyObject obj)
		{
			return (string)obj.GetValue(HyperlinkProperty);
		}

		public static void SetHyperlink(DependencyObject obj, string value)
		{
			obj.SetValue(HyperlinkProperty, value);
		}

		private static void UpdateInlines(TextBlock textBlock)
		{
			// Clearing first stops repeated changes from stacking up old inlines.
			textBlock.Inlines.Clear();
			string text = GetText(textBlock);
			string hyperlinkStr = GetHyperlink(textBlock);
			Run run = new Run(text);

			if (!string.IsNullOrEmpty(hyperlinkStr)) // has hyperlink
			{
				// Escaping lets spaces and other reserved characters in the value survive inside
				// the URI path.
				UriBuilder builder = new UriBuilder
				{
					Host = null,                // Important! Or Uri failed to create its instance.
					Scheme = CustomScheme,
					Path = Uri.EscapeDataString(hyperlinkStr)
				};

				Hyperlink hyperlink = new Hyperlink(run)
				{
					NavigateUri = builder.Uri
				};
				hyperlink.RequestNavigate += OnHyperlinkRequestNavigate;

				textBlock.Inlines.Add(hyperlink);
			}
			else
			{
				textBlock.Inlines.Add(run);
			}
		}

		private static void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
            HyperlinkAction?.Invoke(e.Uri.LocalPath);
        }

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Targets that are not TextBlocks are ignored.
			TextBlock textBlock = d as TextBlock;

			if (textBlock != null)
			{
				UpdateInlines(textBlock);
			}
		}
	}
}
