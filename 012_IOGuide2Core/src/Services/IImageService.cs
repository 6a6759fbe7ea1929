/*
 * Loadable service giving the homepage bitmap, icons by name or by module, and images of NA and
 * I/O modules.
 */
using System.Windows.Media.Imaging;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    public interface IImageService : ILoadableService
    {
        BitmapImage HomepageImage { get; }

        BitmapImage GetIcon(string iconName);

        BitmapImage GetIcon(ISolmetorModule module);

        BitmapImage GetNAImage(SolmetorNA na);

        BitmapImage GetIOImage(SolmetorIO io);
    }
}
