/*
 * Draws a filled, outlined rectangle over an element. The pen and brush are built once from
 * application resources and shared by every instance.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.View.Adorners
{
    internal class IOSourceAdorner : Adorner
    {
        /// <summary>
        /// Used both as the pen width and as the rectangle's offset from the element's top-left
        /// corner.
        /// </summary>
        public const double THICKNESS = 1d;

        private static readonly Pen s_adornerPen;
        private static readonly Brush s_adornerBrush;

        public Rect RenderRect { get; }

        static IOSourceAdorner()
        {
            s_adornerPen = new Pen(SingletonBase<AppManager>.This.GetResource<SolidColorBrush>("Adorner.Base.BorderBrush"), THICKNESS);
            // Freezing makes the shared pen unmodifiable, so instances cannot change it for one
            // another.
            s_adornerPen.Freeze();

            s_adornerBrush = SingletonBase<AppManager>.This.GetResource<SolidColorBrush>("Adorner.Base.Background");
            s_adornerBrush.Freeze();
        }

        public IOSourceAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // With hit testing off, mouse and drop events reach the elements underneath the
            // placeholder.
            IsHitTestVisible = false;

            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

            // Computed once from the element's size at construction. For example, a 32x32 image
            // gives a rectangle at (1,1) that is 31 by 31.
            RenderRect = new Rect(THICKNESS, THICKNESS, adornedElement.RenderSize.Width - THICKNESS, adornedElement.RenderSize.Height - THICKNESS);
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(s_adornerBrush, s_adornerPen, RenderRect);
        }
    }
}
