/*
 * Loads IO series categories and their series from an XML file and links each category to an NA
 * series category, found by code in an NASeriesRepository, so that repository must be loaded
 * first. Once loaded, the series can be listed per NA category. A load that fails for any reason,
 * including a duplicated series, empties the categories and rethrows.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class IOSeriesRepository : SeriesRepository<IOSeries, IOSeriesCategoryCollection>
    {
        #region Constants

        /// <summary>
        /// Attribute on each IOSeriesCategory element that holds the code of its NA series
        /// category.
        /// </summary>
        const string NA_SERIES_CODE = "NASeriesCode";

        #endregion

        #region Constructor

        public IOSeriesRepository()
            : base()
        {
        }

        #endregion

        #region Method

        protected override IOSeriesCategoryCollection BuildCollection()
        {
            return new IOSeriesCategoryCollection(this);
        }

        public IList<IOSeries> GetAvailableIOSeries(NASeriesCategory naCategory)
        {
            // Matches by reference, so a null naCategory returns the series of categories whose NA
            // code matched nothing; series are flattened in category order.
            return this.Categories
                .Where(category => category.NASeriesCategory == naCategory)
                .SelectMany(series => series.SeriesList)
                .ToList();
        }

        public override void CheckDuplicates()
        {
            var duplicates = GetDuplicatedSeries(this.GetAllSeries());
            if (duplicates.Any())
                throw new SolmetorException(ProductServiceCode.IOSeriesDuplicated, duplicates.First());
        }

        public void ParseXml(string filePath, NASeriesRepository naSeriesRepository)
        {
            try
            {
                var xDoc = XDocument.Load(filePath);

                foreach (var xCategory in xDoc.Descendants("IOSeriesCategory"))
                {
                    var category = new IOSeriesCategory(
                        xCategory.Attribute("Name").Value,
                        xCategory.Attribute("Icon").Value,
                        naSeriesRepository.GetSeriesCategory(xCategory.Attribute(NA_SERIES_CODE).Value));

                    foreach (var xSeries in xCategory.Descendants("IOSeries"))
                    {
                        category.SeriesList.Add(new IOSeries(
                            xSeries.Attribute("Name").Value,
                            xSeries.Attribute("SeriesCode").Value));
                    }

                    // The category is added only after all of its series are parsed.
                    this.Categories.Add(category);
                }

                this.CheckDuplicates();
            }
            catch
            {
                this.Categories.Clear();
                throw;
            }
        }

        #endregion
    }
}
