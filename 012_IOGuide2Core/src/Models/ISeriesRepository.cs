using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Repository 형식을 표현하기 위한 Series Interface
    /// </summary>
    public interface ISeriesRepository
    {
        IEnumerable<ISeriesCategory> Categories { get; }
        void CheckDuplicates();

        IEnumerable<ISeries> GetAllSeries();
    }
}
