/*
 * Image service codes, warnings and errors only, with indexes restarting per level. So
 * ImageNotDefined is 0x40000000 and IconLoadFailed is 0x80000000.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// ImageService 에서 사용하는 Message Code
    /// </summary>
    public enum ImageServiceCode : uint
    {
        //Warning
        ImageNotDefined = (uint)MessageLevel.Warning | 0x0000U,
        IconImportFailed = (uint)MessageLevel.Warning | 0x0001U,
        ImageImportFailed = (uint)MessageLevel.Warning | 0x0002U,

        //Error
        IconLoadFailed = (uint)MessageLevel.Error | 0x0000U,
        HomepageImageLoadFailed = (uint)MessageLevel.Error | 0x0001U,
    }
}
