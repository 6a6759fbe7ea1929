/*
 * Holds the shared fixture for both parts of IOGuide2Tests, along with tests of the command lines,
 * the data version file, project forwarding, project JSON, the tool list and the log. The static
 * constructor sets SimpleIoc as the ServiceLocator provider, registers the services and loads the
 * settings and the product catalog once, before any test uses the class. NewProject builds the
 * sample project used by these tests and by the export tests. Many tests act on singletons such as
 * SolutionManager.This, LogService.This and Messenger.Default, so open projects and log entries
 * carry over from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using CommandLine;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Messages;
using IOGuide2.Services;
using IOGuide2.Utilities;
using IOGuide2.ViewModel.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace IOGuide2.Tests
{
    public partial class IOGuide2Tests
    {
        /// <summary>
        /// The locator provider is set first, so code that resolves services through ServiceLocator
        /// finds SimpleIoc; the loads come after all registrations, because GetInstance needs the
        /// type to be registered.
        /// </summary>
        static IOGuide2Tests()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            SimpleIoc.Default.Register<IProcessService, ProcessService>();
            SimpleIoc.Default.Register<ISpecificationService, SpecificationService>();
            SimpleIoc.Default.Register<IProductService, ProductService>();
            SimpleIoc.Default.Register<ProjectExplorerViewModel>();
            SimpleIoc.Default.GetInstance<ISettingsService>().Load();
            SimpleIoc.Default.GetInstance<IProductService>().Load();
        }

        private static IProductService Products => SimpleIoc.Default.GetInstance<IProductService>();

        /// <summary>
        /// An NA with a digital input and a digital output module, some values changed from their defaults.
        /// </summary>
        private static Project NewProject(string path)
        {
            // The model name and revision must exist in the loaded catalog.
            var na = Products.NAGetClone("NA-MT01", new Revision(1, 2));
            na.Name = "Line 1";
            na.SetCommBus(new TCPCommBus(IPAddress.Parse("127.0.0.1")));
            na.IOExpansionSlot.Add(Products.IOGetClone("DI-16", new Revision(1, 0)));
            na.IOExpansionSlot.Add(Products.IOGetClone("DO-16", new Revision(1, 0)));
            // These raw values differ from the defaults and are checked again after the JSON round
            // trip.
            na.IOExpansionSlot[0].Parameters.ProjectRawValue = new byte[] { 7, 0 };
            na.IOExpansionSlot[1].Output.ProjectRawValue = new byte[] { 0x11, 0x22 };

            var project = new Project(path) { MonitoringInterval = 250 };
            SolutionManager.This.AddNA(project, na, false);
            return project;
        }

        [Fact]
        public void ProcessTypesTakeTheirOwnOptionsFromOneCommandLine()
        {
            foreach (var (type, options) in new (ProcessType, ICommandLine)[]
            {
                (ProcessType.UserManual, new UserManualCommandLine("en-US", "New Project")),
                (ProcessType.Specification, new SpecificationCommandLine("/data/spec sheets/NA-MT01.pdf", "page=3")),
            })
            {
                // Joining the process options and the type-specific options into one argument
                // array checks that each parser picks out its own options and ignores the rest.
                var args = UnParserExtensions.SplitArgs($"{new ProcessCommandLine("IOGuide2 viewer", type, 42)} {options}");
                var process = CommandLineUtility.Parse<ProcessCommandLine>(args);
                Assert.Equal((type, "IOGuide2 viewer", 42), (process.ProcessType, process.Title, process.ParentID));
                // The command line objects are compared through their ToString text.
                Assert.Equal(options.ToString(), options is UserManualCommandLine
                    ? CommandLineUtility.Parse<UserManualCommandLine>(args).ToString()
                    : CommandLineUtility.Parse<SpecificationCommandLine>(args).ToString());
            }

            // The updater and the file association start the main program without --ProcessType.
            var main = new[] { "--Project", "a.IOGP", "--AppVersion", "2.0.7.0", "--LaunchedByAutoUpdater" };
            // With no --ProcessType given, parsing falls back to the main program type.
            Assert.Equal(ProcessType.IOGuide2, CommandLineUtility.Parse<ProcessCommandLine>(main).ProcessType);
            var commandLine = CommandLineUtility.Parse<IOGuide2CommandLine>(main);
            Assert.Equal(("a.IOGP", new Version(2, 0, 7, 0), true), (commandLine.Project, commandLine.AppVersion, commandLine.LaunchedByAutoUpdater));
            // A version string that cannot be parsed gives a null AppVersion instead of an
            // exception.
            Assert.Null(CommandLineUtility.Parse<IOGuide2CommandLine>(new[] { "--AppVersion", "two" }).AppVersion);
        }

        [Fact]
        public void DataVersionAndReleaseNotesAreReadFromTheDataVersionFile()
        {
            var notes = AppManager.This.DataReleaseNotes;

            // These values come from the data version file that ships with the program.
            Assert.Equal(new Version(1, 0, 0, 0), AppManager.This.DataVersion);
            Assert.Equal(new DateTime(2026, 4, 3), notes.LatestReleaseNote.DateTime);
            Assert.StartsWith("Product data:", notes.LatestReleaseNote.Content);
        }

        [Fact]
        public void ProjectPathForwardedToTheRunningInstanceOpensTheProject()
        {
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "IOGuide2 tests", Guid.NewGuid().ToString()));
            var path = Path.Combine(directory.FullName, "Forwarded project.IOGP");
            // The project is saved first, so the forwarded path names a real file.
            SolutionManager.This.SaveProject(NewProject(path), path);

            // Passes the command line text that another instance would forward; handling it opens
            // the project in this process's solution.
            FileAssociationManager.This.WndProc(new IOGuide2CommandLine { Project = path }.ToString());

            // Single also checks that the project was opened only once.
            var project = SolutionManager.This.Solution.Projects.Single(x => x.FilePath == path);
            Assert.Equal("Line 1", project.NAList.Single().Name);
            directory.Delete(true);
        }

        [Fact]
        public void ProjectFileRoundTripKeepsAdaptersModulesAndValues()
        {
            // The same serializer settings are used for writing and reading, as the project
            // converters require.
            var settings = SolutionManager.This.ProjectParserSettings;
            var json = JsonConvert.SerializeObject(NewProject("/projects/Round trip.IOGP"), settings);

            var project = JsonConvert.DeserializeObject<Project>(json, settings);

            Assert.Equal(250, project.MonitoringInterval);
            var na = project.NAList.Single();
            Assert.Equal(("NA-MT01", "Line 1", "127.0.0.1"), (na.ModelName, na.Name, ((TCPCommBus)na.CommBus).IPAddress.ToString()));
            Assert.Equal(new[] { "DI-16", "DO-16" }, na.IOExpansionSlot.Select(x => x.ModelName));
            Assert.Equal(new byte[] { 7, 0 }, na.IOExpansionSlot[0].Parameters.ProjectRawValue);
            Assert.Equal(new byte[] { 0x11, 0x22 }, na.IOExpansionSlot[1].Output.ProjectRawValue);
            // Serializing the read-back project again must give identical JSON, so nothing was
            // lost or reordered.
            Assert.Equal(json, JsonConvert.SerializeObject(project, settings));
        }

        [Fact]
        public void AdapterMissingFromTheCatalogIsLoggedAndLeftOut()
        {
            var settings = SolutionManager.This.ProjectParserSettings;
            // The quotes limit the replacement to the JSON string value of the model name, which
            // is then absent from the catalog.
            var json = JsonConvert.SerializeObject(NewProject("/projects/Unknown.IOGP"), settings).Replace("\"NA-MT01\"", "\"NA-XX99\"");

            var project = JsonConvert.DeserializeObject<Project>(json, settings);

            // The unknown adapter is dropped without failing the load, and a NAParseFailed entry
            // is logged.
            Assert.Empty(project.NAList);
            Assert.Equal(SolutionManagerCode.NAParseFailed, LogService.This.Logs.Last().MessageCode);
        }

        [Fact]
        public void ToolListKeepsItsOrderWhenMovedAndSaved()
        {
            var path = Path.Combine(Path.GetTempPath(), "IOGuide2 tests", Guid.NewGuid().ToString(), "ExternalTools");
            var tools = new ToolService();
            // Trace: inserts give [a, b, c]; moving a up and c down leave it unchanged at the
            // ends; moving c up gives [a, c, b].
            var (a, b, c) = (new ToolItem("A", @".\a.exe"), new ToolItem("B", @".\b.exe"), new ToolItem("C", @".\c.exe"));
            tools.Insert(0, c);
            tools.Insert(0, a);
            tools.Insert(1, b);
            tools.MoveUp(a);
            tools.MoveDown(c);
            tools.MoveUp(c);
            Assert.Equal(new[] { a, c, b }, tools.ExternalTools);

            tools.Save(path);

            // The saved file is a JSON array of ToolItem in list order.
            Assert.Equal(new[] { "A", "C", "B" }, Core.Utilities.JsonUtility.DeserializeObject<ToolItem[]>(File.ReadAllText(path)).Select(x => x.Name));
            // Deletes the GUID folder that holds the saved file.
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void LogKeepsTheNewestEntriesUpToTheDisplayLimit()
        {
            var settings = new Settings { LogDisplayLimit = 12 };
            // The limit reaches the log service as a SettingsUpdateMessage and not through the
            // settings service.
            Messenger.Default.Send(new SettingsUpdateMessage(settings));
            // 15 entries exceed the limit of 12, which also pushes out any entries left by earlier
            // tests.
            for (int i = 0; i < 15; i++)
            {
                LogService.This.AddLog(SolutionManagerCode.ProjectClosed, $"P{i}");
            }
            Assert.Equal(12, LogService.This.Logs.Count);
            // Keeping the newest 12 of P0 to P14 leaves P3 to P14, so P3 comes first.
            Assert.Equal("The project P3 was closed.", LogService.This.Logs.First().Message);

            settings.LogDisplayLimit = 10;
            Messenger.Default.Send(new SettingsUpdateMessage(settings));

            // Lowering the limit to 10 trims the existing entries at once, leaving P5 to P14; the
            // third word of each message is the project name.
            Assert.Equal(Enumerable.Range(5, 10).Select(i => $"P{i}"), LogService.This.Logs.Select(x => x.Message.Split(' ')[2]));
            Assert.Equal(MessageLevel.Info, LogService.This.Logs.Last().Level);
        }
    }
}
