using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Repository 형식을 표현하기 위한 Series Interface
    /// </summary>
    public interface ISeries
    {
        string Name { get; }

        string SeriesCode { get; }

        int TypeCount { get; }

        IEnumerable<ISolmetorModule> Children { get; }

        IEnumerable<ISolmetorModule> LatestChildren { get; }

        void Sort();
    }
}
