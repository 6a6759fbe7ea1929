/*
 * Message codes for loading, importing and checking NA and IO product data, plus PropertyOrder
 * constants for ordering properties. Each code ORs MessageLevel bits with an index that restarts
 * per level.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 제품 정보 서비스에서 사용하는 Message Code
    /// </summary>
    public enum ProductServiceCode : uint
    {
        //Infomation
        NALoaded = (uint)MessageLevel.Info | 0x0000U,
        IOLoaded = (uint)MessageLevel.Info | 0x0001U,
        IODataChanged = (uint)MessageLevel.Info | 0x0002U,

        //Warning
        SpecificationNotExist = (uint)MessageLevel.Warning | 0x0000U,
        SpecificationNotDefined = (uint)MessageLevel.Warning | 0x0001U,
        /// <summary>
        /// Warning | 2 gives 0x40000002.
        /// </summary>
        LanguageImportFailed = (uint)MessageLevel.Warning| 0x0002U,

        //Error
        NANotFound = (uint)MessageLevel.Error | 0x0000U,
        IONotFound = (uint)MessageLevel.Error | 0x0001U,
        NASeriesNotFound = (uint)MessageLevel.Error | 0x0002U,
        IOSeriesNotFound = (uint)MessageLevel.Error | 0x0003U,
        NADuplicated = (uint)MessageLevel.Error | 0x0004U,
        IODuplicated = (uint)MessageLevel.Error | 0x0005U,
        VersionDuplicated = (uint)MessageLevel.Error | 0x0006U,
        NASeriesDuplicated = (uint)MessageLevel.Error | 0x0007U,
        IOSeriesDuplicated = (uint)MessageLevel.Error | 0x0008U,
        SeriesMismatch = (uint)MessageLevel.Error | 0x0009U,
        ModelNameMismatch = (uint)MessageLevel.Error | 0x000AU,
        /// <summary>
        /// Error | 0x0B gives 0x8000000B.
        /// </summary>
        NALoadFailed = (uint)MessageLevel.Error | 0x000BU,
        IOLoadFailed = (uint)MessageLevel.Error | 0x000CU,
        NAListLoadFailed = (uint)MessageLevel.Error | 0x000DU,
        IOListLoadFailed = (uint)MessageLevel.Error | 0x000EU,
        NASeriesLoadFailed = (uint)MessageLevel.Error | 0x000FU,
        IOSeriesLoadFailed = (uint)MessageLevel.Error | 0x0010U,
        NAImportFailed = (uint)MessageLevel.Error | 0x0011U,
        IOImportFailed = (uint)MessageLevel.Error | 0x0012U,
        /// <summary>
        /// Error indexes run from 0x00 to 0x13 (20 codes) without gaps, so a new one would take
        /// 0x14.
        /// </summary>
        IncompatibleBusType = (uint)MessageLevel.Error | 0x0013U,
    }

    /// <summary>
    /// Base values for order bands, each 1000 wide. For example, FEATURE + 5 = 1005 stays below
    /// SPECIFICATION, so feature properties sort before specification properties.
    /// </summary>
    public static class PropertyOrder
    {
        /// <summary>
        /// 일반 속성, 자동 추가  
        /// </summary>
        public const int DEFAULT = 0;

        /// <summary>
        /// FeatureProperty. Range 1000 ~ 1999
        /// </summary>
        public const int FEATURE = 1000;

        /// <summary>
        /// SpecProperty, ModbusProperty. Range 2000 ~ 2999
        /// </summary>
        public const int SPECIFICATION = 2000;

        /// <summary>
        /// ArrayObjectList of Strings에 자동 생성 된 Property. Range 3000 ~ 3999
        /// </summary>
        public const int ARRAY = 3000;
    }
}
