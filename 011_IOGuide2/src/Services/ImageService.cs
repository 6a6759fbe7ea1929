/*
 * Loads bitmaps from disk into three in-memory dictionaries plus a single homepage image. Icons
 * are keyed by file name, and NA and IO module images by each module's Image value. Load must run
 * first; until then each getter finds nothing and returns a named fallback resource, as it also
 * does for an empty or unknown key. Bitmaps are created through DispatcherUtility.Invoke at Send
 * priority, and all but the homepage image are frozen. A failure is logged per file or module, and
 * loading carries on.
 */
namespace IOGuide2.Services;

using IOGuide2.Core.Utilities;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;

using System.Windows.Threading;
using System.Windows.Media.Imaging;

public class ImageService : ILoadableService, IImageService
{
  /// <summary>
  /// Each pattern is enumerated separately, so every png file is found before any bmp file.
  /// </summary>
  public static string[] AvaliableExtensions { get; } = ["*.png", "*.bmp"];
  private readonly IProductService _productService;

  public BitmapImage HomepageImage { get; private set; }

  /// <summary>
  /// Keyed by the module's Image value, which is also the file's path relative to NAImageDirectory;
  /// _ioImages works the same way under IOImageDirectory.
  /// </summary>
  private readonly BitmapDictionary _naImages;

  private readonly BitmapDictionary _ioImages;

  private readonly BitmapDictionary _iconDictionary;

  public ImageService(IProductService productService)
  {
    _productService = productService;
    _naImages = [];
    _ioImages = [];
    _iconDictionary = [];
  }

  public void Load()
  {
    this.ImportHomepageImage();
    this.ImportIcons();
    this.ImportImage(_productService.NARepository.GetAllModules(), _naImages, PathUtility.NAImageDirectory);
    this.ImportImage(_productService.IORepository.GetAllModules(), _ioImages, PathUtility.IOImageDirectory);
  }

  private void ImportIcons()
  {
    try
    {
      this.ImportIcons(_iconDictionary, PathUtility.IconDirectory);
    }
    catch (Exception e)
    {
      LogService.This.AddLogWithException(ImageServiceCode.IconImportFailed, e);
    }
  }

  private void ImportImage<TModule>(IEnumerable<TModule> modules, BitmapDictionary dictionary, string basePath) where TModule : ISolmetorModule
  {
    foreach (var module in modules)
    {
      try
      {
        // A module without an Image is logged as a failure rather than skipped silently. Modules
        // that share an Image reuse the first bitmap loaded.
        if (string.IsNullOrEmpty(module.Image))
        {
          throw new SolmetorException(ImageServiceCode.ImageNotDefined, module.DisplayName);
        }
        if (dictionary.ContainsKey(module.Image))
          continue;

        var path = Path.Combine(basePath, module.Image);

        // A missing file is logged with the module's model name and firmware version, and
        // GetNAImage or GetIOImage then returns the fallback for that module.
        if (!File.Exists(path))
        {
          throw new SolmetorException(AppCode.FileNotFound, path);
        }
        DispatcherUtility.Invoke(() =>
        {
          var bitmap = new BitmapImage(new Uri(path));
          // Freezing makes the bitmap read-only, so threads other than the dispatcher thread that
          // created it can use it.
          bitmap.Freeze();
          dictionary.Add(module.Image, bitmap);
        }, DispatcherPriority.Send);
      }
      catch (Exception e)
      {
        LogService.This.AddLogWithException(ImageServiceCode.ImageImportFailed, e, ModuleUtility.ToFormattedString(module.ModelName, module.FirmwareVersion));
      }
    }
  }

  private void ImportHomepageImage() 
  {
    try
    {
      DispatcherUtility.Invoke(() =>
      {
        this.HomepageImage = new BitmapImage(new Uri(PathUtility.HomepageImageFilePath));
      }, DispatcherPriority.Send);
    }
    catch (Exception e)
    {
      LogService.This.AddLogWithException(ImageServiceCode.HomepageImageLoadFailed, e);
    }
  }

  private void ImportIcons(BitmapDictionary dictionary, string path)
  {
    // The search recurses into subdirectories. Files are enumerated lazily, so a failure while
    // enumerating the icon directory is raised outside the per-file try and caught by the
    // parameterless ImportIcons, which logs IconImportFailed.
    var filePathEnumerable = AvaliableExtensions.SelectMany(x =>
      Directory.EnumerateFiles(path, x, SearchOption.AllDirectories));
    foreach (var file in filePathEnumerable)
    {
      try
      {
        // Icons are keyed by bare file name, so a file named after a series matches
        // GetIcon(module.Series).
        var seriesName = Path.GetFileNameWithoutExtension(file);
        DispatcherUtility.Invoke(() =>
        {
          var tempBitmapImage = new BitmapImage(new Uri(file));
          tempBitmapImage.Freeze();
          dictionary.Add(seriesName, tempBitmapImage);
        }, DispatcherPriority.Send);
      }
      catch (Exception e)
      {
        LogService.This.AddLogWithException(ImageServiceCode.IconLoadFailed, e, file);
      }
    }
  }

  public BitmapImage? GetIcon(string iconName)
  {
    // For example, GetIcon("") or a name with no loaded file returns the UnknownIcon resource.
    if (!string.IsNullOrEmpty(iconName) && _iconDictionary.ContainsKey(iconName))
      return _iconDictionary[iconName];
    else
      return AppManager.This.GetResource<BitmapImage>("UnknownIcon");
  }

  public BitmapImage GetIcon(ISolmetorModule module)
  {
    return this.GetIcon(module.Series);
  }

  public BitmapImage GetNAImage(SolmetorNA na)
  {
    if (!string.IsNullOrEmpty(na.Image) && _naImages.ContainsKey(na.Image))
      return _naImages[na.Image];
    else
      return AppManager.This.GetResource<BitmapImage>("UnknownNA");
  }

  public BitmapImage GetIOImage(SolmetorIO io)
  {
    if (!string.IsNullOrEmpty(io.Image) && _ioImages.ContainsKey(io.Image))
      return _ioImages[io.Image];
    else
      return AppManager.This.GetResource<BitmapImage>("UnknownIO");
  }
}
