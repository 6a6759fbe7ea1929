/*
 * Draws a module's image over the adorned element while the module is dragged. The constructor
 * gets the image from the subclass's GetModuleImage, keeps its pixel size, and wraps it in a
 * brush; the render rect starts at the origin. During the drag, callers pass UpdateVisual the
 * visual whose coordinates are wanted. It reads the screen cursor through Windows Forms, subtracts
 * Offset, converts the point, and invalidates so OnRender redraws there. For example, with the
 * cursor at (300,200) and Offset (10,5), the image's corner sits at (290,195) converted into that
 * visual's space. Hit testing is off, so the adorner never intercepts the drop target.
 */
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Point = System.Windows.Point;

namespace IOGuide2.View.Adorners
{
    /// <summary>
    /// <see cref="https://devblogs.microsoft.com/dotnet/drag-drop-from-item-controls/"/>
    /// </summary>
    public abstract class ModuleDragAdorner<T> : Adorner
        where T : class, ISolmetorModule
    {
        public T Module { get; }
        public Point Offset { get; }
        public Size ImageSize { get; }
        public ImageBrush ImageBrush { get; }

        public Rect RenderRect { get; private set; }

        public ModuleDragAdorner(UIElement adornedElement, T module, Point offset) 
            : base(adornedElement)
        {
            if (module == null)
                throw new ArgumentNullException(nameof(module));

            Module = module;
            Offset = offset;

            IsHitTestVisible = false;
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

            // Called from the base constructor, so a subclass's GetModuleImage runs before the
            // subclass constructor body and cannot rely on that subclass's own fields.
            var image = GetModuleImage(module);
            ImageSize = new Size(image.PixelWidth, image.PixelHeight);
            RenderRect = new Rect(ImageSize);
            ImageBrush = new ImageBrush(image);

            Effect = SingletonBase<AppManager>.This.GetResource<System.Windows.Media.Effects.DropShadowEffect>("Item.Drag.Effect");
        }

        public void UpdateVisual(Visual visual)
        {
            var screenPoint = System.Windows.Forms.Cursor.Position;
            var clientPoint = visual.PointFromScreen(new Point(screenPoint.X - Offset.X, screenPoint.Y - Offset.Y)) ;
            RenderRect = new Rect(clientPoint, ImageSize);

            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(ImageBrush, null, RenderRect);
        }

        protected abstract BitmapImage GetModuleImage(T module);
    }
}
