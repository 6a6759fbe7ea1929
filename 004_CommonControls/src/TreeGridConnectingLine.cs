/*
 * Draws the tree connector lines for one row and converts a row's level into a left indent. The
 * line control reads its TreeNode from DataContext and draws in 16-unit columns, one per level up
 * to Level. At its own level it draws a horizontal tick, plus a vertical line that stops at
 * mid-height for a last node. Outer columns get a pass-through vertical line when the ancestor at
 * that depth is not last. The pen is rebuilt and frozen whenever LineBrush changes, and a null
 * brush turns drawing off.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Common.Controls.TreeGridControl;

namespace Common.Controls
{
	public class TreeGridConnectingLine : Control
	{
		/// <summary>
		/// OnRender draws only with Pen, so a new brush has to produce a new frozen pen before the
		/// redraw.
		/// </summary>
		public static void LineBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TreeGridConnectingLine line = d as TreeGridConnectingLine;

			if (line != null)
			{
				line.CreatePen(e.NewValue as Brush);
				line.InvalidateVisual();
			}
		}

		public static readonly DependencyProperty LevelProperty;

		public static readonly DependencyProperty IsLastNodeProperty;

		public static readonly DependencyProperty IsExpandedProperty;

		public static readonly DependencyProperty IsExpandableProperty;

		public static readonly DependencyProperty LineBrushProperty;

		public int Level
		{
			get { return (int)GetValue(LevelProperty); }
			set { SetValue(LevelProperty, value); }
		}

		public bool IsLastNode
		{
			get { return (bool)GetValue(IsLastNodeProperty); }
			set { SetValue(IsLastNodeProperty, value); }
		}

		public bool IsExpanded
		{
			get { return (bool)GetValue(IsExpandedProperty); }
			set { SetValue(IsExpandedProperty, value); }
		}

		public bool IsExpandable
		{
			get { return (bool)GetValue(IsExpandableProperty); }
			set { SetValue(IsExpandableProperty, value); }
		}

		public Brush LineBrush
		{
			get { return (Brush)GetValue(LineBrushProperty); }
			set { SetValue(LineBrushProperty, value); }
		}

		public Pen Pen { get; private set; }

		static TreeGridConnectingLine()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeGridConnectingLine), new FrameworkPropertyMetadata(typeof(TreeGridConnectingLine)));

			LevelProperty = DependencyProperty.Register(
				"Level",
				typeof(int),
				typeof(TreeGridConnectingLine),
				new FrameworkPropertyMetadata(0)
				{
					AffectsRender = true,
				});

			LineBrushProperty = DependencyProperty.Register(
				"LineBrush",
				typeof(Brush),
				typeof(TreeGridConnectingLine),
				new FrameworkPropertyMetadata(
					new SolidColorBrush(Colors.Black),
					LineBrushChanged)
				{
					AffectsRender = true,
				});

			IsLastNodeProperty = DependencyProperty.Register(
				"IsLastNode",
				typeof(bool),
				typeof(TreeGridConnectingLine),
				new FrameworkPropertyMetadata(
					false,
					null,
					IsLastNodeCoerceValueCallback)
				{
					AffectsRender = true,
				});

			IsExpandedProperty = DependencyProperty.Register(
				"IsExpanded",
				typeof(bool),
				typeof(TreeGridConnectingLine),
				new FrameworkPropertyMetadata(false)
				{
					AffectsRender = true,
				});

			IsExpandableProperty = DependencyProperty.Register(
				"IsExpandable",
				typeof(bool),
				typeof(TreeGridConnectingLine),
				new FrameworkPropertyMetadata(false)
				{
					AffectsRender = true,
				});
		}

		/// <summary>
		/// The change callback does not run for the default value, so the first pen is built here
		/// from the default black brush.
		/// </summary>
		public TreeGridConnectingLine()
		{
			CreatePen(LineBrush);
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (Pen == null)
			{
				return;
			}

			TreeNode node = DataContext as TreeNode;

			if (node != null)
			{
				// Guidelines shifted by half the pen thickness snap the one-unit lines to device
				// pixels.
				double half = Pen.Thickness / 2;
				GuidelineSet g = new GuidelineSet();
				g.GuidelinesX.Add(-half);
				g.GuidelinesY.Add(-half);
				dc.PushGuidelineSet(g);
				// This column width is fixed at 16, the same as the converter's default
				// IndentSize. Changing IndentSize does not move these lines.
				double indent = 16;
				double offset = indent / 2;
				// Rounding keeps the horizontal line on a whole unit. For example, a 21-high row
				// gives 10.5, which rounds to 10.
				double middle = Math.Round(RenderSize.Height / 2);

				for (int level = 0; level <= Level; level++)
				{
					// The column for level n spans x from n*16 to n*16+16, and vertical lines sit
					// 8 units in.
					Rect rect = new Rect(level * indent, 0, indent, RenderSize.Height);

					if (level == Level)
					{
						// The tick runs from this column's centre to the next column's centre; for
						// example, level 2 runs from x 40 to x 56.
						dc.DrawLine(Pen, new Point(rect.Left + offset, middle), new Point(rect.Right + offset, middle));

						if (!IsLastNode)
						{
							dc.DrawLine(Pen, new Point(rect.Left + offset, 0), new Point(rect.Left + offset, rect.Bottom));
						}
						else
						{
							dc.DrawLine(Pen, new Point(rect.Left + offset, 0), new Point(rect.Left + offset, middle));
						}

						// An expanded node gets a stub down from the tick's end. It lies at the
						// same x as the vertical line its children draw at level+1.
						if (IsExpandable && IsExpanded)
						{
							dc.DrawLine(Pen, new Point(rect.Right + offset, middle), new Point(rect.Right + offset, rect.Bottom));
						}
					}
					else
					{
						// Walks up Level minus level parents to reach the ancestor at this
						// column's depth; for example, Level 3 at column 1 takes two steps. A line
						// is drawn only when that ancestor is found and is not last.
						TreeNode parent = node;

						for (int j = level; j < Level; j++)
						{
							parent = parent?.Parent;
						}

						if (parent?.IsLastNode == false)
						{
							dc.DrawLine(Pen, new Point(rect.Left + offset, 0), new Point(rect.Left + offset, rect.Bottom));
						}
					}
				}

				// Pops the guideline set pushed before the loop.
				dc.Pop();
			}
		}

		private void CreatePen(Brush brush)
		{
			if (brush == null)
			{
				Pen = null;
				return;
			}

			Pen = new Pen(brush, 1);
			Pen.Freeze();
		}

		/// <summary>
		/// The value is returned unchanged; coercion is used only to force a redraw.
		/// </summary>
		public static object IsLastNodeCoerceValueCallback(DependencyObject d, object baseValue)
		{
			TreeGridConnectingLine line = d as TreeGridConnectingLine;

			if (line != null)
			{
				line.InvalidateVisual();
			}

			return baseValue;
		}
	}
}

namespace Common.Controls.TreeGridControl
{
	/// <summary>
	/// Returns Default plus level times IndentSize; for example, level 3 with the defaults gives 0
	/// + 3*16 = 48. The input must be a boxed int or the cast throws, and ConvertBack always
	/// throws.
	/// </summary>
	public class LevelToIndentConverter : System.Windows.Data.IValueConverter
	{
		public double Default
		{
			get; set;
		}

		public double IndentSize
		{
			get; set;
		} = 16;

		public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
		{
			return Default + ((int)o) * IndentSize;
		}

		public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
