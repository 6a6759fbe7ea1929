/*
 * Serves as the abstract base for a repository of series grouped into categories. The subclass
 * builds the category collection in the constructor. Series are looked up by flattening every
 * category's series list and matching on series code, and duplicate codes can be listed for the
 * subclass's CheckDuplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public abstract class SeriesRepository<TSeries, TCollection> : ISeriesRepository
        where TSeries : ISeries
        where TCollection : class, IEnumerable<ISeriesCategory>
    {
        #region â— Properties â—

        public TCollection Categories { get; }
        #endregion

        #region Constructors

        public SeriesRepository()
        {
            // Called from the base constructor, so the subclass's own fields are not yet set when
            // it runs. A null result throws.
            TCollection categories = this.BuildCollection();
            if (categories is null)
            {
                throw new ArgumentNullException();
            }
            this.Categories = categories;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns default when no series matches. If two series share the code, SingleOrDefault
        /// throws InvalidOperationException, so duplicates must be removed first.
        /// </summary>
        public TSeries GetSeries(string seriesCode)
        {
            return this.GetAllSeries().SingleOrDefault(x => x.SeriesCode == seriesCode);
        }
        public IEnumerable<TSeries> GetAllSeries()
        {
            // Flattens all categories in order and casts each series to TSeries. A series of
            // another type throws InvalidCastException when the sequence is enumerated.
            return this.Categories.SelectMany(category => category.SeriesList, (category, series) => series).Cast<TSeries>();
        }
        /// <summary>
        /// Returns each code that appears more than once, listed once. Example: codes A, B, A give
        /// "A". The query is deferred and runs on each enumeration.
        /// </summary>
        public static IEnumerable<string> GetDuplicatedSeries(IEnumerable<TSeries> seriesList)
        {
            return from categoryGroup in seriesList.GroupBy(series => series.SeriesCode)
                   where categoryGroup.Count() > 1
                   select categoryGroup.Key;
        }
        public abstract void CheckDuplicates();
        #endregion

        #region לי Abstract Methods לי

        protected abstract TCollection BuildCollection();
        #endregion

        #region לי Explicit Interface Implementations לי

        IEnumerable<ISeries> ISeriesRepository.GetAllSeries()
        {
            return this.GetAllSeries().Cast<ISeries>();
        }

        IEnumerable<ISeriesCategory> ISeriesRepository.Categories => this.Categories;
        #endregion
    }
}
