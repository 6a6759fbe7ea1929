/*
 * Provides a read-only DataGrid column whose cells are TreeGridHeader elements, with their text
 * and tooltip coming from bindings set on the column. Each generated cell gets the current Text
 * and ToolTip bindings, or has that binding cleared when one is null. It also takes ElementStyle
 * when one is set. Assigning a different Text or ToolTip calls NotifyPropertyChanged with the
 * property's name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common.Controls
{
	public class TreeGridHeaderColumn : DataGridColumn
	{
		public static readonly DependencyProperty ElementStyleProperty;

		public Style ElementStyle
		{
			get { return (Style)GetValue(ElementStyleProperty); }
			set { SetValue(ElementStyleProperty, value); }
		}

		private BindingBase _text;

		public BindingBase Text
		{
			get { return _text; }
			set
			{
				// Only a different binding instance notifies, so reassigning the same one does
				// nothing.
				if (_text != value)
				{
					_text = value;
					this.NotifyPropertyChanged("Text");
				}
			}
		}

		private BindingBase _toolTip;

		public BindingBase ToolTip
		{
			get { return _toolTip; }
			set
			{
				if (_toolTip != value)
				{
					_toolTip = value;
					this.NotifyPropertyChanged("ToolTip");
				}
			}
		}

		static TreeGridHeaderColumn()
		{
			ElementStyleProperty = DependencyProperty.Register(
			 "ElementStyle",
			 typeof(Style),
			 typeof(TreeGridHeaderColumn),
			 new FrameworkPropertyMetadata(null));
		}

		public TreeGridHeaderColumn()
		{
			IsReadOnly = true;
		}

		/// <summary>
		/// No editing element is produced, which matches the read-only setting in the constructor.
		/// </summary>
		protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
		{
			return null;
		}

		protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
		{
			var header = new TreeGridHeader();
			ApplyBinding(Text, header, TreeGridHeader.TextProperty);
			ApplyBinding(ToolTip, header, FrameworkElement.ToolTipProperty);

			if (ElementStyle != null)
			{
				header.Style = ElementStyle;
			}

			return header;
		}

		/// <summary>
		/// A null binding clears the target property's binding instead of setting one.
		/// </summary>
		private static void ApplyBinding(BindingBase binding, DependencyObject target, DependencyProperty property)
		{
			if (binding != null)
			{
				BindingOperations.SetBinding(target, property, binding);
			}
			else
			{
				BindingOperations.ClearBinding(target, property);
			}
		}
	}
}
