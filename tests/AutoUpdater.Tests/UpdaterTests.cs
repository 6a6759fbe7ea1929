/*
 * Runs the auto-updater against a local release, as it would run on a real install. Each test
 * instance has its own random temp root with an install folder and a served folder; Dispose
 * deletes it. Publish writes release files and a manifest into the served folder, and StaticServer
 * serves them. The Updater runs from a command line built as the app writes one. A shell script in
 * place of the app records the arguments it is relaunched with, and Relaunched reads them back.
 * Other tests cover hash checks, the libraries embedded in the exe, and the progress window's view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoUpdater.Client.Managers;
using AutoUpdater.Client.Messages;
using AutoUpdater.Client.Model;
using AutoUpdater.Client.ViewModels;
using CommandLine;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.AutoUpdater.Common.Utilities;
using Xunit;

namespace AutoUpdater.Tests
{
    // One class: the messenger is process-wide, so these tests must not run side by side.
    public class UpdaterTests : IDisposable
    {
        const string Vendor = "Evnedor";
        /// <summary>
        /// The installed versions (Old) and the released ones (New), for the app and for its data.
        /// </summary>
        static readonly Version AppOld = new Version(2, 0, 6, 0), AppNew = new Version(2, 0, 7, 1);
        static readonly Version DataOld = new Version(1, 0, 0, 0), DataNew = new Version(1, 0, 0, 1);

        /// <summary>
        /// A fresh random folder per test instance keeps parallel or repeated runs from sharing
        /// files.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string Install => Path.Combine(_root, "install");
        string Served => Path.Combine(_root, "served");

        public UpdaterTests()
        {
            Directory.CreateDirectory(Path.Combine(Install, "Data"));
            Directory.CreateDirectory(Served);
            // The app to relaunch writes the arguments it got beside itself.
            var app = Path.Combine(Install, "IOGuide2");
            // The script writes each argument followed by a NUL into a .tmp file and then renames
            // it to .args. The reader waits only for .args to exist, so it never sees a
            // half-written file. The script needs a shell and chmod, so these tests need a
            // Unix-like host.
            File.WriteAllText(app, "#!/bin/sh\nprintf '%s\\0' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n");
            Process.Start("chmod", "+x " + app).WaitForExit();
        }

        public void Dispose() => Directory.Delete(_root, true);

        void Publish(Dictionary<string, string> appFiles, Dictionary<string, string> dataFiles)
        {
            // For each relative path and content, Put writes the bytes at the object key for that
            // type and version. It returns a HashedFile hashed from the same bytes, so the
            // manifest matches what the server hands out.
            List<HashedFile> Put(UpdateType type, Version version, Dictionary<string, string> files) => files.Select(file =>
            {
                var bytes = Encoding.UTF8.GetBytes(file.Value);
                var path = Path.Combine(Served, FilePathUtility.GetObjectKey(Vendor, type, version, file.Key));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
                return new HashedFile(file.Key, HashUtility.ComputeHash(new MemoryStream(bytes)));
            }).ToList();

            // The manifest lists the app files and the data files at the new versions and is
            // stored under the vendor's manifest key.
            var manifest = new FileManifest(Put(UpdateType.App, AppNew, appFiles), Put(UpdateType.Data, DataNew, dataFiles));
            File.WriteAllText(Path.Combine(Served, FileManifest.GetManifestKey(Vendor)), manifest.Serialize());
        }

        // The command line as IOGuide2 writes it, read back as the updater's start reads it.
        AutoUpdaterCommandLine CommandLineFor(string serverURL, int processId)
        {
            // The command line is rendered to text, split back into arguments and parsed, which
            // exercises the same round trip as a real start. The cast to Parsed throws if parsing
            // failed.
            var text = new AutoUpdaterCommandLine
            {
                ProcessId = processId, ServerURL = serverURL, Vendor = Vendor, CultureName = "en-US",
                LogPath = Path.Combine(_root, "log"), UpdatePath = Install, AppFileName = "IOGuide2",
                AppCurrentVersion = AppOld, DataCurrentVersion = DataOld, AppLatestVersion = AppNew, DataLatestVersion = DataNew
            }.ToString();
            return ((Parsed<AutoUpdaterCommandLine>)Parser.Default.ParseArguments<AutoUpdaterCommandLine>(text.SplitArgs())).Value;
        }

        // The command line the relaunched app got, read as IOGuide2 reads it.
        IOGuide2CommandLine Relaunched()
        {
            var path = Path.Combine(Install, "IOGuide2.args");
            // Polls up to 100 times at 100 ms, about ten seconds. If the file never appears, the
            // read below throws.
            for (int i = 0; i < 100 && !File.Exists(path); i++) Thread.Sleep(100);
            // The trailing NUL is trimmed first so that Split doesn't yield an empty last
            // argument.
            var args = File.ReadAllText(path).TrimEnd('\0').Split('\0');
            return ((Parsed<IOGuide2CommandLine>)Parser.Default.ParseArguments<IOGuide2CommandLine>(args)).Value;
        }

        [Fact]
        public async Task UpdateBringsTheInstallToTheReleaseAndRelaunchesTheApp()
        {
            // same.dll gets content matching the release and a fixed timestamp. The unchanged
            // timestamp later shows that the updater left a file with a matching hash alone.
            var same = Path.Combine(Install, "same.dll");
            var sameTime = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.WriteAllText(same, "same");
            File.SetLastWriteTimeUtc(same, sameTime);
            File.WriteAllText(Path.Combine(Install, "changed.dll"), "old");
            File.WriteAllText(Path.Combine(Install, "Data", "Version"), "old data");
            // The release holds one unchanged file, one changed file and one in a new folder whose
            // name has a space. The space exercises URL escaping in the server and folder creation
            // in the install.
            Publish(new Dictionary<string, string> { ["same.dll"] = "same", ["changed.dll"] = "new", ["new folder/new file.dll"] = "added" },
                new Dictionary<string, string> { ["Version"] = "new data" });

            using (var server = new StaticServer(Served))
            using (var running = Process.Start("sleep", "60"))
            {
                await new Updater(CommandLineFor(server.Url, running.Id)).UpdateAsync(CancellationToken.None);
                Assert.True(running.HasExited);
            }

            Assert.Equal("new", File.ReadAllText(Path.Combine(Install, "changed.dll")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(Install, "new folder", "new file.dll")));
            Assert.Equal("new data", File.ReadAllText(Path.Combine(Install, "Data", "Version")));
            Assert.Equal(sameTime, File.GetLastWriteTimeUtc(same));
            // After a successful update no backup folder is left in the install.
            Assert.False(Directory.Exists(Path.Combine(Install, "~#backup")));
            var relaunched = Relaunched();
            Assert.True(relaunched.LaunchedByAutoUpdater);
            // The relaunched app receives the versions it had before the update and no error.
            Assert.Equal(AppOld, relaunched.AppVersion);
            Assert.Equal(DataOld, relaunched.DataVersion);
            Assert.Null(relaunched.UpdateError);
        }

        [Fact]
        public async Task ServerWithoutFileManifestEndsInAnErrorPassedToTheApp()
        {
            File.WriteAllText(Path.Combine(Install, "changed.dll"), "old");
            // The process exits before the update starts, so its id names a process that is
            // already gone.
            var gone = Process.Start("true");
            gone.WaitForExit();

            using (var server = new StaticServer(Served))
            {
                var update = new Updater(CommandLineFor(server.Url, gone.Id)).UpdateAsync(CancellationToken.None);
                // WhenAny returns the update task only if it finishes within 30 seconds, so a hang
                // fails the assertion instead of blocking the run.
                Assert.Same(update, await Task.WhenAny(update, Task.Delay(30000)));
                // The error box that follows needs WPF, so here the update ends by throwing.
                await Record.ExceptionAsync(() => update);
            }

            var error = Relaunched().UpdateError;
            // The error passed to the relaunched app starts with the localized manifest-retrieval
            // message and carries the server's 404. The install is left as it was.
            Assert.StartsWith(LocalizationManager.This["RetrievingFileManifestError"], error);
            Assert.Contains("404", error);
            Assert.Equal("old", File.ReadAllText(Path.Combine(Install, "changed.dll")));
        }

        [Fact]
        public async Task DownloadWhoseHashDiffersFailsNamingTheFile()
        {
            Publish(new Dictionary<string, string> { ["a.dll"] = "served" }, new Dictionary<string, string>());
            // The expected hash is taken from "expected" while the server holds "served", so the
            // downloaded file cannot match.
            var expected = new HashedFile("a.dll", HashUtility.ComputeHash(new MemoryStream(Encoding.UTF8.GetBytes("expected"))));

            using (var server = new StaticServer(Served))
            {
                var key = FilePathUtility.GetObjectKey(Vendor, UpdateType.App, AppNew);
                var ex = await Assert.ThrowsAsync<Exception>(() => new AutoUpdateClient(server.Url)
                    .RequestFileAsync("timestamp=0", key, Install, expected, new List<string>(), CancellationToken.None));
                // The failure names the file whose hash differed.
                Assert.Contains("a.dll", ex.Message);
            }
        }

        [Fact]
        public void ExeRunsWithoutItsLibrariesBesideIt()
        {
            // Only the updater and this test assembly are copied into the folder, so none of the
            // updater's libraries sit beside it.
            var alone = Path.Combine(_root, "alone");
            Directory.CreateDirectory(alone);
            foreach (var assembly in new[] { typeof(Updater).Assembly, typeof(UpdaterTests).Assembly })
            {
                File.Copy(assembly.Location, Path.Combine(alone, Path.GetFileName(assembly.Location)));
            }

            // With that folder as the domain's base, assembly probing finds only the two copied
            // files.
            var domain = AppDomain.CreateDomain("alone", null, new AppDomainSetup { ApplicationBase = alone });
            try
            {
                domain.DoCallBack(LoadLibrariesOfTheExe);
                // All five libraries must load with an empty Location, which is what an assembly
                // loaded from bytes reports.
                Assert.Equal(5, domain.GetData("loaded"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        // As at the exe's start, its module initializer hands the libraries out of the exe itself.
        static void LoadLibrariesOfTheExe()
        {
            // Running the module constructor first installs the exe's loading of embedded
            // libraries, as happens at the exe's start.
            RuntimeHelpers.RunModuleConstructor(Assembly.Load("AutoUpdater").ManifestModule.ModuleHandle);
            var names = new[] { "IOGuide2.AutoUpdater.Common", "Newtonsoft.Json", "CommandLine", "log4net", "GalaSoft.MvvmLight" };
            // The callback runs in the other domain, so the count goes back through domain data
            // and is read with GetData.
            AppDomain.CurrentDomain.SetData("loaded", names.Count(name => Assembly.Load(name).Location == ""));
        }

        [Fact]
        public void WindowFollowsTheUpdaterMessagesAndCancelCancels()
        {
            var cancelTokenSource = new CancellationTokenSource();
            // The view model gets the token source that its cancel command cancels.
            var viewModel = new MainWindowViewModel(cancelTokenSource);

            HeaderUpdateMessage.Send(LocalizationManager.This["BackupRestorationInProgress"]);
            StatusUpdateMessage.Send("status");
            ProgressUpdateMessage.Send(3, 8);
            SetIndeterminateMessage.Send(false);
            SetCancellableMessage.Send(true);

            // The header shows the English text of the localized key, and the other properties
            // follow the messages sent above.
            Assert.Equal("Restoring the backup", viewModel.Header);
            Assert.Equal("status", viewModel.Status);
            Assert.Equal((3, 8), (viewModel.Value, viewModel.Maximum));
            Assert.False(viewModel.IsIndeterminate);
            Assert.True(viewModel.IsCancellable);
            viewModel.CancelCommand.Execute(null);
            Assert.True(cancelTokenSource.IsCancellationRequested);
        }
    }
}
