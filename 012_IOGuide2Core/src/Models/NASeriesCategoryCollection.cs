/*
 * Holds the NA series categories owned by one NASeriesRepository: SetParent writes that repository
 * onto a category, ResetParent clears it, and CheckParent is true only for a category that has no
 * repository yet.
 */
using Common.SolmetorParam.Collections;

namespace IOGuide2.Core.Models
{
    public class NASeriesCategoryCollection : HierarchicalObservableCollection<NASeriesRepository, NASeriesCategory>
    {
        #region Constructors

        public NASeriesCategoryCollection(NASeriesRepository owner)
            : base(owner)
        {
        }

        #endregion

        #region Methods

        protected override bool CheckParent(NASeriesCategory item)
        {
            return (item.Repository == null);
        }

        protected override void ResetParent(NASeriesCategory item)
        {
            item.Repository = null;
        }

        protected override void SetParent(NASeriesCategory item)
        {
            item.Repository = this.Owner;
        }

        #endregion
    }
}
