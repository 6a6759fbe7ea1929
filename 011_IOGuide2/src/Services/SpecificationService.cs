/*
 * Opens a module's specification sheet in the specification viewer process and its online document
 * in the shell's default handler. The sheet path is the NA or IO specification folder plus the
 * module's file name. OpenSpecification checks that the file exists, then passes a
 * SpecificationCommandLine with the start page to IProcessService, which starts or reuses the
 * viewer. Both open methods ignore a null module and, on failure, log and show a message naming
 * the module.
 */
using System;
using System.Diagnostics;
using System.IO;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Utilities;

namespace IOGuide2.Services
{
    /// <summary>
    /// Specification sheets (Data\Specifications\NA or IO) in the specification viewer, and online documents in the browser.
    /// </summary>
    public class SpecificationService : ISpecificationService
    {
        /// <summary>
        /// A StartPage of 12 gives "page=12".
        /// </summary>
        public const string PAGE_FRAGMENT = "page={0}";

        private readonly IProcessService _processService;

        public SpecificationService(IProcessService processService)
        {
            _processService = processService;
        }

        public string GetPath(ISolmetorModule module)
            => Path.Combine(module is SolmetorNA ? PathUtility.NASpecificationDirectory : PathUtility.IOSpecificationDirectory, module.SpecFileInfo.FileName);

        public void OpenSpecification(ISolmetorModule module)
        {
            if (module is null)
            {
                return;
            }

            try
            {
                var path = GetPath(module);
                if (!File.Exists(path))
                {
                    // Throwing sends a missing file down the same log-and-message path as other
                    // failures.
                    throw new FileNotFoundException(null, path);
                }

                var commandLine = new SpecificationCommandLine(path, string.Format(PAGE_FRAGMENT, module.SpecFileInfo.StartPage));
                // With ProcessService, start failures are logged there and never reach this catch.
                _processService.Start(ProcessType.Specification, LanguageManager.This.UI["Menu.Edit.Specification.Header"], commandLine);
            }
            catch (Exception ex)
            {
                LogService.This.AddLogWithException(SolutionManagerCode.SpecificationOpenFailed, ex, module.ModelName);
                MessageBoxUtility.Show(SolutionManagerCode.SpecificationOpenFailed, System.Windows.MessageBoxButton.OK, module.ModelName);
            }
        }

        public void OpenOnlineDocument(ISolmetorModule module)
        {
            if (module is null)
            {
                return;
            }

            try
            {
                // UseShellExecute lets the system open the URL in its default handler; .NET Core
                // leaves it false by default.
                Process.Start(new ProcessStartInfo(module.OnlineDocURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogService.This.AddLogWithException(SolutionManagerCode.OnlineDocumentOpenFailed, ex, module.ModelName);
                MessageBoxUtility.Show(SolutionManagerCode.OnlineDocumentOpenFailed, System.Windows.MessageBoxButton.OK, module.ModelName);
            }
        }
    }
}
