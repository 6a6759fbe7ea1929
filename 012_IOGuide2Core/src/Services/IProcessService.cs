/*
 * Disposable service that starts a process of a given type with a title and a command line.
 */
using System;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    public interface IProcessService : IDisposable
    {
        void Start(ProcessType processType, string title, ICommandLine commandLine);
    }
}
