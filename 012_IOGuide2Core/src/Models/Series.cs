/*
 * Base for a series of modules of one type. It checks and stores the name and code and keeps the
 * modules in Children. Its display name counts only the modules whose firmware equals their
 * repository's latest version.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public abstract class Series<TModule> : ObservableObject, ISeries
        where TModule : class, ISolmetorModule
    {
        #region Variables

        private readonly string _name;

        #endregion

        #region Properties

        /// <summary>
        /// Built anew on each read, so the type count shown follows changes to Children and to
        /// versions.
        /// </summary>
        public string Name => _name + " (" + LanguageManager.This.UI.Format("Common.Text.TypesFormat", this.TypeCount) + ")";

        public int TypeCount => this.LatestChildren.Count();

        public string SeriesCode { get; }

        public List<TModule> Children { get; private set; }

        IEnumerable<ISolmetorModule> ISeries.Children => Children;

        /// <summary>
        /// Needs RepositoryValue set on every child.
        /// </summary>
        public IEnumerable<TModule> LatestChildren => this.Children.Where(x => x.FirmwareVersion == x.RepositoryValue.LatestVersion);

        IEnumerable<ISolmetorModule> ISeries.LatestChildren => LatestChildren;

        #endregion

        #region Constructors

        public Series(string name, string seriesCode)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrEmpty(seriesCode))
                throw new ArgumentNullException(nameof(seriesCode));

            _name = name;
            this.SeriesCode = seriesCode;

            this.Children = new List<TModule>();
        }

        #endregion

        #region Method

        public void Sort()
        {
            // Replaces Children with a new sorted list instead of sorting in place, so a reference
            // to the old list keeps the old order.
            this.Children = this.Children.OrderBy(x => x.ModelName, SeriesManager.SeriesComparer)
                .ToList();
        }

        #endregion
    }
}
