/*
 * Tracks at most one child process per ProcessType. Each child is a new instance of the current
 * executable, started with a ProcessCommandLine (title, type, parent id) followed by the caller's
 * command line. Start hands the command line to a live child's main window and activates it
 * instead of starting another. Dispose closes or kills every live child. Failures in both are
 * logged rather than thrown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Services
{
    /// <summary>
    /// Starts the viewer processes (user manual, specification) of this same program, one per process type:
    /// a running one gets the new command line as a message; all are closed on Dispose.
    /// </summary>
    public class ProcessService : IProcessService
    {
        private readonly Dictionary<ProcessType, Process> _processes = new Dictionary<ProcessType, Process>();

        public void Start(ProcessType processType, string title, ICommandLine commandLine)
        {
            try
            {
                // An exited process is replaced below. Reuse goes through MainWindowHandle, which
                // is zero while the child has no main window.
                if (_processes.TryGetValue(processType, out var process) && !process.HasExited)
                {
                    Win32Utility.SendDataMessage(process.MainWindowHandle, processType, commandLine.ToString());
                    Win32Utility.ActivateWindow(process.MainWindowHandle);
                    return;
                }

                var current = Process.GetCurrentProcess();
                var processCommandLine = new ProcessCommandLine(title, processType, current.Id);
                // Overwrites any exited entry for the same type.
                _processes[processType] = Process.Start(current.MainModule.FileName, $"{processCommandLine} {commandLine}");
            }
            catch (System.Exception ex)
            {
                LogService.This.AddLogWithException(AppCode.ExecuteFailed, ex, title);
            }
        }

        public void Dispose()
        {
            foreach (var process in _processes.Values.Where(x => !x.HasExited))
            {
                try
                {
                    // Kills the process when it has no main window to close or does not exit
                    // within 3 seconds.
                    if (!process.CloseMainWindow() || !process.WaitForExit(3000))
                    {
                        process.Kill();
                    }
                }
                catch (System.Exception ex)
                {
                    LogService.This.AddLog(ex, false);
                }
            }
            // Also drops entries of processes that had already exited.
            _processes.Clear();
        }
    }
}
