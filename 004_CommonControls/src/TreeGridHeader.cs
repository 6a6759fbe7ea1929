/*
 * The cell of a TreeGridHeaderColumn. Its theme template indents the text by the row node's level
 * and draws the connecting lines and an expander bound to the node's IsExpanded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.Controls
{
	public class TreeGridHeader : Control
	{
		public static readonly DependencyProperty TextProperty;

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		static TreeGridHeader()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeGridHeader), new FrameworkPropertyMetadata(typeof(TreeGridHeader)));

			TextProperty = DependencyProperty.Register(
				"Text",
				typeof(string),
				typeof(TreeGridHeader),
				new FrameworkPropertyMetadata(null));
		}
	}
}
