/*
 * Groups SolmetorIO modules under a name and series code; its NA series category is read through
 * the owning IO category and is null while that is unset.
 */
namespace IOGuide2.Core.Models
{
    public class IOSeries : Series<SolmetorIO>
    {
        #region Properties

        public IOSeriesCategory Category { get; internal set; }

        public NASeriesCategory NASeriesCategory => this.Category?.NASeriesCategory;

        #endregion

        #region Constructors

        public IOSeries(string name, string seriesCode)
            : base(name, seriesCode)
        {
        }

        #endregion
    }
}
