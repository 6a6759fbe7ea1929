/*
 * Keeps the communication threads of each open project, one per adapter that has a communication
 * bus. Add creates and starts them only when the project is first registered. Remove unregisters
 * the project, signals every thread to stop and then joins them all. SyncModeInitialize passes the
 * call to each thread of a registered project.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Services;

namespace IOGuide2.Models
{
    public class CommThreadContainer
    {
        private readonly ConcurrentDictionary<Project, List<CommThread>> container;

        public CommThreadContainer()
        {
            container = new ConcurrentDictionary<Project, List<CommThread>>();
        }

        public void Add(Project project)
        {
            var threads = new List<CommThread>();
            // TryAdd fails for a project that is already present, so adding it twice starts no
            // duplicate threads.
            if (container.TryAdd(project, threads))
            {
                foreach (var na in project.NAList)
                {
                    if (na.CommBus != null)
                    {
                        var thread = new CommThread(SingletonBase<LogService>.This, SingletonBase<CommManager>.This, project, na);
                        threads.Add(thread);
                        thread.Start();
                    }
                }
            }
        }

        public void Remove(Project project)
        {
            // Every thread is told to stop before any is joined, so they wind down in parallel
            // rather than one after another.
            if (container.TryRemove(project, out var threads))
            {
                foreach (var th in threads)
                {
                    th.Stop(false);
                }

                foreach (var th in threads)
                {
                    th.Join();
                }
            }
        }

        public void SyncModeInitialize(Project project)
        {
            if (container.TryGetValue(project, out var threads))
            {
                foreach (var th in threads)
                {
                    th.SyncModeInitialize();
                }
            }
        }

        public bool ContainsKey(Project project)
        {
            return container.ContainsKey(project);
        }
    }
}
