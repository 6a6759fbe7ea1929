/*
 * Serves as the abstract base for a named, iconed category that owns a collection of series built
 * by the subclass. Its display name appends the total type count across its series, which is
 * recomputed on every read. The back-reference to the repository is set from inside the assembly.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Managers;
using System;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    public abstract class SeriesCategory<TParent, TCollection> : ObservableObject, ISeriesCategory
        where TParent : class, ISeriesRepository
        where TCollection : class, IEnumerable<ISeries>
    {
        #region â— Properties â—

        IEnumerable<ISeries> ISeriesCategory.SeriesList => this.SeriesList;
        public TParent Repository { get; internal set; }
        private readonly string _name;
        /// <summary>
        /// Recalculated on every read, because TypeCount walks every series each time.
        /// </summary>
        public string Name => _name + " (" + LanguageManager.This.UI.Format("Common.Text.TypesFormat", this.TypeCount) + ")";
        public int TypeCount
        {
            get
            {
                var sum = 0;
                foreach (ISeries series in this.SeriesList)
                {
                    sum += series.TypeCount;
                }
                return sum;
            }
        }
        public string Icon { get; }
        public TCollection SeriesList { get; }
        /// <summary>
        /// BuildCollection is called here, before the subclass constructor body runs. Subclass
        /// fields are therefore still unset inside it, which is why the overrides only pass "this"
        /// on. A null name, null icon or null collection throws ArgumentNullException.
        /// </summary>
        public SeriesCategory(string name, string icon)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrEmpty(icon)) throw new ArgumentNullException(nameof(icon));

            _name = name;
            this.Icon = icon;
            TCollection seriesList = BuildCollection();
            if (seriesList is null)
            {
                throw new ArgumentNullException();
            }
            this.SeriesList = seriesList;
        }
        #endregion

        #region Methods

        protected abstract TCollection BuildCollection();
        #endregion
    }
}
