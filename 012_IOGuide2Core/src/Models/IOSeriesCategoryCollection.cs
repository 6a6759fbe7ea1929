/*
 * Holds the IO series categories owned by one IOSeriesRepository: SetParent writes that repository
 * onto a category, ResetParent clears it, and CheckParent is true only for a category that has no
 * repository yet.
 */
using Common.SolmetorParam.Collections;

namespace IOGuide2.Core.Models
{
    public class IOSeriesCategoryCollection : HierarchicalObservableCollection<IOSeriesRepository, IOSeriesCategory>
    {
        #region Constructors

        public IOSeriesCategoryCollection(IOSeriesRepository owner)
            : base(owner)
        {
        }

        #endregion

        #region Methods

        protected override bool CheckParent(IOSeriesCategory item)
        {
            return (item.Repository == null);
        }

        protected override void ResetParent(IOSeriesCategory item)
        {
            item.Repository = null;
        }

        protected override void SetParent(IOSeriesCategory item)
        {
            item.Repository = this.Owner;
        }

        #endregion
    }
}
