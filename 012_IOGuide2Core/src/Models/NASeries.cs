/*
 * Groups SolmetorNA modules under a series and adds a TC address offset parsed from hex in XML;
 * PowerIsolated comes from the category and is false when there is none.
 */
namespace IOGuide2.Core.Models
{
    public class NASeries : Series<SolmetorNA>
    {
        #region Properties

        public int TCAddressOffset { get; }

        public NASeriesCategory Category { get; internal set; }

        public bool PowerIsolated => this.Category?.PowerIsolated ?? false;

        #endregion

        #region Constructor

        public NASeries(string name, string seriesCode, int tcAddressOffset)
            : base(name, seriesCode)
        {
            this.TCAddressOffset = tcAddressOffset;
        }

        #endregion
    }
}
