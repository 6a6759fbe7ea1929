/*
 * Creates one NACommunicator for each adapter in the project that can communicate, and fans start,
 * stop and cycle resets out to all of them. The list is fixed at construction, so adapters added
 * later, or whose CanCommunicate changes, are picked up only by a new instance.
 */
using IOGuide2.Core.Configs;
using IOGuide2.Core.Utilities;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using IOGuide2.Core.Services;

namespace IOGuide2.Core.Models
{
    public class NACommunicators
    {
        private readonly List<NACommunicator> _list; 
        public Project Project { get; }
        public NACommunicators(ILogService logService,ICommService commService, Project project)
        {
            Project = project ?? throw new System.ArgumentNullException(nameof(project));
            _list = project.NAList
                .Where(na => na.CanCommunicate)
                .Select(na => new NACommunicator(logService, commService,na, NetworkConfig.CONN_CHECK_INTERVAL))
                .ToList();
        }

        public void Start()
        {
            _list.ForEach(x => x.Start());
        }

        public async Task StopAsync()
        {
            // The stops run concurrently, and the returned task completes once every communicator
            // has stopped.
            await Task.WhenAll(_list.Select(x => x.StopAsync()));
        }

        /// <summary>
        /// 全てのNAのモニタリング周期をリセットします。
        /// </summary>
        public void ResetMonitoringCycle()
        {
            _list.ForEach(x => x.ResetMonitoringCycle());
        }

        /// <summary>
        /// 全てのNAの同期周期をリセットします。
        /// </summary>
        public void ResetSynchronizationCycle()
        {
            _list.ForEach(x => x.ResetSynchronizationCycle());
        }
    }
}
