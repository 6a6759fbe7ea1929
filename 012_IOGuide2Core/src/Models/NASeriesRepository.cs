/*
 * Loads NA series categories and their series from an XML file and rejects duplicated codes.
 * IOSeriesRepository.ParseXml resolves its NA category codes through GetSeriesCategory, so this
 * repository has to be loaded before the IO one.
 */
using System.Xml.Linq;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class NASeriesRepository : SeriesRepository<NASeries, NASeriesCategoryCollection>
    {
        #region Constructor

        public NASeriesRepository()
            : base()
        {
        }

        #endregion

        #region Method

        protected override NASeriesCategoryCollection BuildCollection()
        {
            return new NASeriesCategoryCollection(this);
        }

        public NASeriesCategory GetSeriesCategory(string seriesCode)
        {
            // Returns null for an unknown code and throws if two categories share the code, which
            // CheckDuplicates rules out after a successful load.
            return this.Categories.SingleOrDefault(x => x.SeriesCode == seriesCode);
        }

        public override void CheckDuplicates()
        {
            // Category codes are checked before series codes, so a category clash is reported
            // first; both clashes use the same error code.
            var duplicatedCategoryCodes = this.Categories
                .GroupBy(category => category.SeriesCode)
                .Where(categoryGroup => categoryGroup.Count() > 1)
                .Select(categoryGroup => categoryGroup.Key);
            if (duplicatedCategoryCodes.Any())
                throw new SolmetorException(ProductServiceCode.NASeriesDuplicated, duplicatedCategoryCodes.First());

            var duplicatedSeriesCodes = GetDuplicatedSeries(GetAllSeries());
            if (duplicatedSeriesCodes.Any())
                throw new SolmetorException(ProductServiceCode.NASeriesDuplicated, duplicatedSeriesCodes.First());
        }

        public void ParseXml(string filePath)
        {
            try
            {
                var xDoc = XDocument.Load(filePath);
                foreach (var xCategory in xDoc.Descendants("NASeriesCategory"))
                {
                    var category = new NASeriesCategory(
                        xCategory.Attribute("Name").Value,
                        xCategory.Attribute("Icon").Value,
                        xCategory.Attribute("SeriesCode").Value,
                        (bool)xCategory.Attribute("PowerIsolated"));

                    foreach (var xSeries in xCategory.Descendants("NASeries"))
                    {
                        category.SeriesList.Add(new NASeries(
                            xSeries.Attribute("Name").Value,
                            xSeries.Attribute("SeriesCode").Value,
                            System.Convert.ToInt32(xSeries.Attribute("TCAddressOffset").Value, 16)));
                    }

                    this.Categories.Add(category);
                }

                this.CheckDuplicates();
            }
            catch
            {
                // Clears every category, including any loaded before this call, then rethrows the
                // original exception.
                this.Categories.Clear();
                throw;
            }
        }

        #endregion
    }
}
