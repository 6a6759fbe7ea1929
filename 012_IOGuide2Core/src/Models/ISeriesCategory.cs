using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Repository 형식을 표현하기 위한 Series Category Interface
    /// </summary>
    public interface ISeriesCategory
    {
        string Name { get; }
        string Icon { get; }
        int TypeCount { get; }

        IEnumerable<ISeries> SeriesList { get; }
    }
}
