/*
 * Loadable product catalog. It exposes the NA, I/O and series repositories and returns SolmetorNA
 * or SolmetorIO clones, looked up either by repository value or by model name, at a given
 * revision.
 */
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    public interface IProductService : ILoadableService
    {
        NARepository NARepository { get; }

        IORepository IORepository { get; }

        NASeriesRepository NASeriesRepository { get; }

        IOSeriesRepository IOSeriesRepository { get; }

        SolmetorNA NAGetClone(NARepositoryValue repositoryValue, Revision firmwareVersion);

        SolmetorNA NAGetClone(string modelName, Revision version);

        SolmetorIO IOGetClone(IORepositoryValue repositoryValue, Revision version);

        SolmetorIO IOGetClone(string modelName, Revision version);
    }
}
