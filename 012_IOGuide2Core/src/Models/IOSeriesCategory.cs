/*
 * Defines a category of IO series that is tied to an NA series category, plus the collection that
 * owns its series. The collection sets each added item's Category to the owning category and
 * clears it on removal.
 */
namespace IOGuide2.Core.Models
{
    public class IOSeriesCategory : SeriesCategory<IOSeriesRepository, IOSeriesCollection>
    {
        #region â— Properties â—

        public NASeriesCategory NASeriesCategory { get; }

        #endregion

        #region â— Constructors â—

        public IOSeriesCategory(string name, string icon, NASeriesCategory naSeriesCategory) : base(name, icon)
        {
            // A null NA category is rejected. Note that the base constructor has already called
            // BuildCollection before this line runs.
            this.NASeriesCategory = naSeriesCategory ?? throw new System.ArgumentNullException(nameof(naSeriesCategory));
        }
        #endregion

        #region Methods

        protected override IOSeriesCollection BuildCollection()
        {
            return new IOSeriesCollection(this);
        }
        #endregion
    }

    public class IOSeriesCollection : Common.SolmetorParam.Collections.HierarchicalObservableCollection<IOSeriesCategory, IOSeries>
    {
        #region Constructors

        public IOSeriesCollection(IOSeriesCategory owner) : base(owner)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true only while the item's Category is null, meaning no category currently owns
        /// it.
        /// </summary>
        protected override bool CheckParent(IOSeries item)
        { 
            return item.Category is null; 
        }

        protected override void ResetParent(IOSeries item) 
        { 
            item.Category = null; 
        }

        protected override void SetParent(IOSeries item) 
        { 
            item.Category = this.Owner; 
        }
        #endregion
    }
}
