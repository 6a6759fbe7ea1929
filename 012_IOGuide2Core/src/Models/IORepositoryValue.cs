/*
 * Binds the generic repository value to I/O modules and their series, taking the series category
 * from the series it was built with.
 */
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Properties;
using Common.SolmetorParam;

namespace IOGuide2.Core.Models {
    public class IORepositoryValue : RepositoryValue<SolmetorIO, IOSeries> {
        public override NASeriesCategory NASeriesCategory => Series?.NASeriesCategory;


        public IORepositoryValue(SolmetorIO io, IOSeries series) : base(io, series) { }
    }
}
