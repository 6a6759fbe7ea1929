/*
 * Exercises the PDF and Excel exports, the update check and the specification launch, and turns a
 * release note into an HTML page. The export tests write the project built by NewProject into a
 * fresh folder and read the file back with PdfSharp or ClosedXML. The update tests point the
 * auto-update service at a local static server that hosts version and release-note manifests. They
 * then check the updater process it builds, by parsing its argument string back into options. The
 * settings come from the shared SimpleIoc container, so the UpdateServerURL a test sets stays in
 * place for every test that runs after it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ClosedXML.Excel;
using CommandLine;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;
using IOGuide2.View.Controls;
using IOGuide2.ViewModel.WindowViewModels;
using PdfSharp.Pdf.IO;
using Xunit;
using StaticServer = AutoUpdater.Tests.StaticServer;

namespace IOGuide2.Tests
{
    public partial class IOGuide2Tests
    {
        /// <summary>
        /// Resolves through SimpleIoc on each access; the static constructor in the other part of
        /// this class registers and loads the settings before any test runs.
        /// </summary>
        private static ISettingsService SettingsService => SimpleIoc.Default.GetInstance<ISettingsService>();

        /// <summary>
        /// A fresh GUID folder under the temp path keeps each test's output apart; callers remove
        /// it recursively as their last step.
        /// </summary>
        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "IOGuide2 tests", Guid.NewGuid().ToString())).FullName;

        [Fact]
        public void PdfReportHasTheTitlePageTheProjectPagesAndEachAdaptersPages()
        {
            var folder = NewFolder();
            var path = Path.Combine(folder, "Report.pdf");

            new PdfService(new ImageService(Products), SettingsService, new VirtualNAListView()).SaveAs(NewProject("/projects/Line report.IOGP"), path);

            using (var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                Assert.Equal("Line report", pdf.Info.Title);
                // The page count covers the title page, the project pages and the pages of the
                // single adapter that NewProject adds.
                Assert.Equal(8, pdf.PageCount);
                // An /XObject entry in the resources of the fourth page (index 3) shows that an
                // image or form object is drawn on it.
                Assert.NotNull(pdf.Pages[3].Resources.Elements.GetDictionary("/XObject"));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ExcelReportHasASheetPerPageWithMergedStyledHeadersAndTheAdapterImage()
        {
            var folder = NewFolder();
            var path = Path.Combine(folder, "Report.xlsx");

            // The closing message to the spreadsheet application's window goes through User32, which only Windows has.
            var error = Record.Exception(() => new ExcelService(new ImageService(Products), SettingsService, new VirtualNAListView()).SaveAs(NewProject("/projects/Line report.IOGP"), path));
            // Any other exception fails the test, and its text becomes the failure message; the
            // workbook is still expected on disk, because it is opened next.
            Assert.True(error is null or TypeLoadException, error?.ToString());

            using (var workbook = new XLWorkbook(path))
            {
                // One adapter gives one block of five sheets prefixed with its name, placed
                // between the project sheet and the project inquiry sheet.
                Assert.Equal(new[] { "Project", "NA1 Overview", "NA1 Image", "NA1 Address Map", "NA1 Parameters", "NA1 Inquiry", "Project Inquiry" },
                    workbook.Worksheets.Select(x => x.Name));
                var overview = workbook.Worksheet("Project");
                Assert.Equal(("Project", "Name", "Model Name"), (overview.Cell("A1").GetString(), overview.Cell("A2").GetString(), overview.Cell("C2").GetString()));
                // Rows 3 to 5 of column C list the adapter model first, then its modules in the
                // order NewProject inserted them.
                Assert.Equal(new[] { "NA-MT01", "DI-16", "DO-16" }, Enumerable.Range(3, 3).Select(x => overview.Cell(x, 3).GetString()));
                // Sorting makes the check independent of the order in which ClosedXML returns the
                // merged ranges.
                Assert.Equal(new[] { "A2:B2", "A4:A5" }, overview.MergedRanges.Select(x => x.RangeAddress.ToString()).OrderBy(x => x));
                var header = overview.Cell("C2").Style;
                // XLColor.FromArgb with three arguments takes red, green and blue, so the header
                // fill is the RGB colour (0xFF, 0xFF, 0x80).
                Assert.Equal((true, XLColor.FromArgb(0xFF, 0xFF, 0x80)), (header.Font.Bold, header.Fill.BackgroundColor));
                Assert.Single(workbook.Worksheet("NA1 Image").Pictures);
                Assert.Equal("70(W) x 100(H) x 36(L) (mm)", workbook.Worksheet("NA1 Image").Cell("B2").GetString());
                Assert.Equal(("0x0000/00", "0x0800/00"), (workbook.Worksheet("NA1 Address Map").Cell("G5").GetString(), workbook.Worksheet("NA1 Address Map").Cell("H7").GetString()));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task UpdateCheckFindsTheNewerVersionAndStartsTheUpdaterWithIt()
        {
            var root = NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "Evnedor"));
            var version = new VersionManifest(new Version(2, 0, 8, 0), AppManager.This.DataVersion);
            // GetManifestKey gives the relative path under which the service requests the manifest
            // for that vendor, so the file is placed where the server will serve it.
            File.WriteAllText(Path.Combine(root, VersionManifest.GetManifestKey("Evnedor")), version.Serialize());
            var notes = new ReleaseNotes { { "2.0.7.1", "2026-04-03", "- 2.0.7.1" }, { "2.0.8.0", "2026-05-01", "- 2.0.8.0" } };
            File.WriteAllText(Path.Combine(root, ReleaseNoteManifest.GetManifestKey("Evnedor")), new ReleaseNoteManifest(notes, AppManager.This.DataReleaseNotes).Serialize());
            // The server is disposed when the method ends, after the folder has been deleted.
            using var server = new StaticServer(root);
            SettingsService.Settings.UpdateServerURL = server.Url;
            var service = new AutoUpdateService(SettingsService);
            // Load is called before any retrieval, as in the unreachable-server test.
            service.Load();

            var retrieved = await service.RetrieveVersionAsync();

            Assert.True(service.IsUpdateAvailable(retrieved));
            Assert.Equal(new Version(2, 0, 8, 0), (await service.RetrieveReleaseNoteManifestAsync()).AppReleaseNotes.LatestVersion);
            // The private method is invoked by reflection so that the test can inspect the Process
            // object it builds.
            var updater = (Process)typeof(AutoUpdateService).GetMethod("GetAutoUpdaterProcess", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(service, new object[] { "AutoUpdater.exe", retrieved });
            // The "runas" verb asks the shell to start the updater with elevated rights.
            Assert.Equal(("AutoUpdater.exe", "runas"), (updater.StartInfo.FileName, updater.StartInfo.Verb));
            // Splitting and re-parsing the argument string checks that each option survives the
            // round trip through text.
            var commandLine = CommandLineUtility.Parse<AutoUpdaterCommandLine>(UnParserExtensions.SplitArgs(updater.StartInfo.Arguments));
            Assert.Equal((server.Url, "Evnedor", "en-US", PathUtility.BaseDirectory, Process.GetCurrentProcess().Id),
                (commandLine.ServerURL, commandLine.Vendor, commandLine.CultureName, commandLine.UpdatePath, commandLine.ProcessId));
            // Both data versions equal DataVersion, because the manifest reused it and the
            // release-note manifest was given the running data notes.
            Assert.Equal((new Version(2, 0, 7, 1), new Version(2, 0, 8, 0), AppManager.This.DataVersion, AppManager.This.DataVersion),
                (commandLine.AppCurrentVersion, commandLine.AppLatestVersion, commandLine.DataCurrentVersion, commandLine.DataLatestVersion));
            Directory.Delete(root, true);
        }

        [Fact]
        public async Task UpdateCheckSeesTheSameVersionsAsLatestAndAnUnreachableServerAsAFailure()
        {
            // Equal app and data versions mean no update is available.
            Assert.False(new AutoUpdateService(SettingsService).IsUpdateAvailable(new VersionManifest(AppManager.This.AppVersion, AppManager.This.DataVersion)));
            Assert.True(new AutoUpdateService(SettingsService).IsUpdateAvailable(new VersionManifest(new Version(2, 0, 0, 0), new Version(99, 0))));

            // Nothing normally listens on port 1 of the loopback address, so the connection fails.
            SettingsService.Settings.UpdateServerURL = "http://127.0.0.1:1/";
            var service = new AutoUpdateService(SettingsService);
            service.Load();
            // The failure comes back as a SolmetorException that carries a code, not as the raw
            // network exception.
            var error = await Assert.ThrowsAsync<SolmetorException>(service.RetrieveVersionAsync);
            Assert.Equal(AutoUpdateCode.VersionRetrieveFailed, error.MessageCode);
        }

        /// <summary>
        /// Records the arguments instead of starting a process, in the same text form: a
        /// ProcessCommandLine with parent ID 1, followed by the options.
        /// </summary>
        private class RecordingProcessService : IProcessService
        {
            public string Arguments { get; private set; }

            public void Start(ProcessType processType, string title, ICommandLine commandLine)
                => Arguments = $"{new ProcessCommandLine(title, processType, 1)} {commandLine}";

            public void Dispose()
            {
            }
        }

        [Fact]
        public void SpecificationOfACatalogModuleOpensInTheViewerProcessAtItsStartPage()
        {
            var processes = new RecordingProcessService();

            new SpecificationService(processes).OpenSpecification(Products.IOGetClone("DI-16", new Revision(1, 0)));

            // Both parsers read the same argument array: ProcessCommandLine takes the type and
            // title, and SpecificationCommandLine takes the path and fragment.
            var args = UnParserExtensions.SplitArgs(processes.Arguments);
            Assert.Equal(ProcessType.Specification, CommandLineUtility.Parse<ProcessCommandLine>(args).ProcessType);
            var commandLine = CommandLineUtility.Parse<SpecificationCommandLine>(args);
            var viewer = new SpecificationViewModel { DefaultTitle = CommandLineUtility.Parse<ProcessCommandLine>(args).Title };
            viewer.Open(commandLine.Path, commandLine.Fragment);
            // The path handed over must resolve to an existing local PDF.
            Assert.True(File.Exists(viewer.Uri.LocalPath));
            // The fragment "#page=1" opens the first page, and the title combines the default
            // title with the file name.
            Assert.Equal(("#page=1", "Specification - DI-16.pdf"), (viewer.Uri.Fragment, viewer.Title));
        }

        [Fact]
        public void ReleaseNoteBecomesAnHtmlPageWithItsVersionDateAndMarkdownBody()
        {
            var note = new ReleaseNote(new Version(2, 0, 7, 1), new DateTime(2026, 4, 3), "- Fixed <b>A</b> & **B**");

            Assert.Equal("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>v2.0.7-build.1 (2026-04-03)</title></head><body>"
                + "<h2>v2.0.7-build.1 (2026-04-03)</h2><ul>\n<li>Fixed <b>A</b> &amp; <strong>B</strong></li>\n</ul>\n</body></html>",
                new UpdateHistoryItem(UpdateType.App, note).HtmlDocument);
            // A Data item shows all four version parts, and a null body does not prevent the
            // display name from being built.
            Assert.Equal("v1.2.0.0 (2026-04-03)", new UpdateHistoryItem(UpdateType.Data, new ReleaseNote(new Version(1, 2, 0, 0), note.DateTime, null)).DisplayName);
        }
    }
}
