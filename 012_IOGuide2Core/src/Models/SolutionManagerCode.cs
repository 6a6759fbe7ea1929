/*
 * Message codes for opening, saving and closing projects, for copying and pasting parameters and
 * process images, and for parse and open failures. Each code is MessageLevel bits ORed with a
 * per-level index.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// SolutionManager에서 사용하는 Message Code
    /// </summary>
    public enum SolutionManagerCode : uint
    {
        //Infomation
        ProjectOpened = (uint)MessageLevel.Info | 0x0000U,
        ProjectSaved = (uint)MessageLevel.Info | 0x0001U,
        ProjectClosed = (uint)MessageLevel.Info | 0x0002U,
        ParameterCopied = (uint)MessageLevel.Info | 0x0003U,
        ParameterPasted = (uint)MessageLevel.Info | 0x0004U,
        ProcessImageCopied = (uint)MessageLevel.Info | 0x0005U,
        ProcessImagePasted = (uint)MessageLevel.Info | 0x0006U,

        //Warning
        ParamLengthMismatch = (uint)MessageLevel.Warning | 0x0000U,
        /// <summary>
        /// Warning | 1 gives 0x40000001.
        /// </summary>
        OutputLengthMismatch = (uint)MessageLevel.Warning | 0x0001U,

        //Error
        ProjectOpenFailed = (uint)MessageLevel.Error | 0x0000U,
        ProjectSaveFailed = (uint)MessageLevel.Error | 0x0001U,
        ProjectAlreadyExists = (uint)MessageLevel.Error | 0x0002U,
        NAParseFailed = (uint)MessageLevel.Error | 0x0003U,
        IOParseFailed = (uint)MessageLevel.Error | 0x0004U,
        InvalidConfiguration = (uint)MessageLevel.Error | 0x0005U,
        SpecificationOpenFailed= (uint)MessageLevel.Error | 0x0006U,
        /// <summary>
        /// Error indexes run from 0 to 7 without gaps, so the next would be 0x0008.
        /// </summary>
        OnlineDocumentOpenFailed= (uint)MessageLevel.Error | 0x0007U,
    }
}
