/*
 * A drag adorner for SolmetorNA modules that gets its image from the IImageService resolved through the
 * common service locator; Dropped can be set only within this assembly.
 */
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using CommonServiceLocator;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IOGuide2.View.Adorners
{
    public class NADragAdorner : ModuleDragAdorner<SolmetorNA>
    {
        public NADragAdorner(UIElement adornedElement, SolmetorNA na, Point offset) : base(adornedElement, na, offset)
        {
        }

        public bool Dropped { get; internal set; }
        protected override BitmapImage GetModuleImage(SolmetorNA module)
        {
            return ServiceLocator.Current.GetInstance<IImageService>()?.GetNAImage(module);
        }
    }
}
