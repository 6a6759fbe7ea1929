/*
 * Defines a category of NA series that carries a series code and a power-isolation setting, plus
 * the collection that owns its series. The collection sets each added item's Category to the
 * owning category and clears it on removal.
 */
namespace IOGuide2.Core.Models
{
    public class NASeriesCategory : SeriesCategory<NASeriesRepository, NASeriesCollection>
    {
        #region â— Properties â—

        /// <summary>
        /// Represents the series code displayed in the file name when exporting the specification file.
        /// </summary>
        public string SeriesCode { get; }
        /// <summary>
        /// Indicates whether the NA requires a power isolation check.
        /// </summary>
        public bool PowerIsolated { get; }

        #endregion

        #region â— Constructors â—

        public NASeriesCategory(string name, string icon, string seriesCode, bool powerIsolated) : base(name, icon)
        {
            // Both a null and an empty code are rejected with ArgumentNullException. This check
            // runs after the base constructor has already built the collection.
            if (string.IsNullOrEmpty(seriesCode)) throw new System.ArgumentNullException(nameof(seriesCode));

            this.SeriesCode = seriesCode;
            this.PowerIsolated = powerIsolated;
        }
        #endregion

        #region Methods

        protected override NASeriesCollection BuildCollection()
        {
            return new NASeriesCollection(this);
        }
        #endregion
    }

    public class NASeriesCollection : Common.SolmetorParam.Collections.HierarchicalObservableCollection<NASeriesCategory, NASeries>
    {
        #region Constructors

        public NASeriesCollection(NASeriesCategory owner) : base(owner)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true only while the item has no owning category.
        /// </summary>
        protected override bool CheckParent(NASeries item)
        {
            return item.Category is null;
        }

        protected override void ResetParent(NASeries item)
        {
            item.Category = null;
        }

        protected override void SetParent(NASeries item)
        {
            item.Category = this.Owner;
        }
        #endregion
    }
}
