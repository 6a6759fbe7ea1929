namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Pairs a spec file name with its starting page number.
    /// </summary>
    public class SpecFileInfo
    {
        public string FileName { get; }
        public uint StartPage { get; }

        public SpecFileInfo(string fileName, uint startPage)
        {
            this.FileName = fileName;
            this.StartPage = startPage;
        }
    }
}
