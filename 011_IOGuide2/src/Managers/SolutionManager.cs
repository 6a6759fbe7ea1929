/*
 * Keeps the list of open projects in Solution and tracks which project, NA and module is selected
 * in the Project → SolmetorNA → SolmetorIO tree. Selection arrives as SelectedItemUpdateMessage
 * from other senders. UpdateSelectedItem then derives SelectedNA, SelectedModule and
 * SelectedProject from it, and changes to the NA or module are broadcast as messages. Project
 * files are read and written as JSON through the shared ProjectParserSettings. HasUnsavedChanges
 * serializes with those same settings so its comparison matches the file format. Insert, delete
 * and clear operations re-run themselves on the dispatcher when called off it, and do nothing
 * while the owning project or NA is communicating.
 */
using Common.SolmetorParam;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.AutoUpdater.Common.JsonConverters;
using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Messages;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace IOGuide2.Managers
{
    /// <summary>
    /// Provides managing of all opened project instances.
    /// </summary>
    /// <remarks>
    /// Singleton Pattern
    /// </remarks>
    public class SolutionManager : SingletonBase<SolutionManager>
    {
        /// <summary>
        /// Upper bound on name length checked by ValidateName. It is also passed into the
        /// InvalidName exception so the message can state the limit.
        /// </summary>
        private const int MaxNameLength = 64;
        /// <summary>
        /// Resolved only outside design mode, so it stays null in the designer. RecentFiles and
        /// RecentTempControllerFiles use null-conditional access for that reason.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Also left null in design mode. NAUpdateVersion and IOUpdateVersion call it directly
        /// inside their try blocks, so a null here would end up in the log and the original item
        /// would be returned.
        /// </summary>
        private readonly IProductService _productService;
        /// <summary>
        /// Backing fields for the selection properties. They are written only through the private
        /// setters, so change notification and messages stay in one place.
        /// </summary>
        private SolmetorNA _selectedNA;
        private ISolmetorModel _selectedItem;
        private ISolmetorModule _selectedModule;
        private Project _selectedProject;

        /// <summary>
        /// Used by OpenProject, SaveProject and HasUnsavedChanges alike. A converter or binder
        /// change here affects reading, writing and change detection together.
        /// </summary>
        internal JsonSerializerSettings ProjectParserSettings { get; }

        #region Project store

        /// <summary>
        /// Evaluates to null when the settings service or its settings are absent.
        /// OnSettingsUpdateReceived raises a change for it so bindings re-read the current
        /// collection.
        /// </summary>
        public RecentFileCollection RecentFiles => _settingsService?.Settings?.RecentFiles;
        public RecentFileCollection RecentTempControllerFiles => _settingsService?.Settings?.RecentTempControllerFiles;
        /// <summary>
        /// Created once in the constructor and never replaced. Its Projects collection holds every
        /// open project in display order.
        /// </summary>
        public Solution Solution { get; }

        #endregion Project store

        #region Bindable properties

        /// <summary>
        /// Assigned from OnSelectedItemUpdateReceived and from MoveUp/MoveDown. Only a real change,
        /// as reported by Set, triggers UpdateSelectedItem, so assigning the current item again
        /// re-derives nothing.
        /// </summary>
        public ISolmetorModel SelectedItem
        {
            get => _selectedItem;
            private set
            {
                if (Set(ref _selectedItem, value))
                {
                    UpdateSelectedItem();
                }
            }
        }

        public Project SelectedProject
        {
            get => _selectedProject;
            // Unlike SelectedModule and SelectedNA, a change here raises only the property change
            // and sends no messenger message.
            private set => Set(ref _selectedProject, value);
        }

        public ISolmetorModule SelectedModule
        {
            get => _selectedModule;
            private set
            {
                // The message is sent only when the value actually changed. Repeated assignments
                // of the same module from UpdateSelectedItem stay silent.
                if (Set(ref _selectedModule, value))
                {
                    Messenger.Default.Send(new SelectedModuleUpdateMessage(value));
                }
            }
        }

        public SolmetorNA SelectedNA
        {
            get => _selectedNA;
            private set
            {
                // For an NA selection the same object becomes both SelectedNA and SelectedModule.
                // A single click can therefore produce both SelectedNAUpdateMessage and
                // SelectedModuleUpdateMessage.
                if (Set(ref _selectedNA, value))
                {
                    Messenger.Default.Send(new SelectedNAUpdateMessage(value));
                }
            }
        }

        #endregion Bindable properties

        #region Property define

        /// <summary>
        /// Priority for marshalled calls from InsertProject, ClearIO, DeleteNA and DeleteIO.
        /// InsertNA and InsertIO use DispatcherPriority.Send instead.
        /// </summary>
        private readonly DispatcherPriority _dispatcherPriority = DispatcherPriority.Render;
        /// <summary>
        /// File dialog filter. The localized label is fetched once when the singleton is built, and
        /// the pattern restricts dialogs to the IOGP extension.
        /// </summary>
        public readonly string FileFilter = $"IOGuide2 {SingletonBase<LanguageManager>.This.UI["Common.Text.ProjectFile"]} (*.IOGP)|*.IOGP";

        #endregion Property define

        #region Constructor

        /// <summary>
        /// Private so that instances come only through SingletonBase. Message registrations happen
        /// even in design mode, though the services do not.
        /// </summary>
        private SolutionManager()
        {
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                _productService = ServiceLocator.Current.GetInstance<IProductService>();
                _settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
            }

            // RecentFiles is refreshed when settings change, and the selection follows the item
            // chosen elsewhere in the UI.
            Messenger.Default.Register<SettingsUpdateMessage>(this, OnSettingsUpdateReceived);
            Messenger.Default.Register<SelectedItemUpdateMessage>(this, OnSelectedItemUpdateReceived);

            Solution = new Solution();
            // TypeNameHandling.Objects writes type names so polymorphic models read back as their
            // concrete types, with the shared binder resolving those names. Null values are left
            // out of the file. The converters handle project, NA, IO, component, version, IP
            // address and byte array members.
            ProjectParserSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Objects,
                NullValueHandling = NullValueHandling.Ignore,
                SerializationBinder = JsonUtility.Settings.SerializationBinder,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                Converters =
                {
                    new IOParser(),
                    new NAParser(),
                    new ProjectParser(),
                    new TempControllerComponentParser(),
                    new Core.Models.VersionJsonConverter(),
                    new IPAddressJsonConverter(),
                    new ByteArrayJsonConverter(),
                }
            };
        }

        #endregion Constructor

        #region Route message

        /// <summary>
        /// Maps the selected tree item to its owners, each step setting NA, then module, then
        /// project. For example, selecting an IO gives NA = io.NA, module = the IO and project =
        /// io.NA?.Project. A component resolves through its IO, which may be null and then clears
        /// all three. An item of any other type leaves the previous values untouched.
        /// </summary>
        private void UpdateSelectedItem()
        {
            if (SelectedItem is null)
            {
                SelectedNA = null;
                SelectedModule = null;
                SelectedProject = null;
                return;
            }

            if (SelectedItem is Project project)
            {
                SelectedNA = null;
                SelectedModule = null;
                SelectedProject = project;
                return;
            }
            else if (SelectedItem is SolmetorNA na)
            {
                SelectedNA = na;
                SelectedModule = na;
                SelectedProject = na.Project;
                return;
            }
            else if (SelectedItem is SolmetorIO io)
            {
                SelectedNA = io.NA;
                SelectedModule = io;
                SelectedProject = io.NA?.Project;
                return;
            }
            else if (SelectedItem is IComponent component)
            {
                SelectedNA = component.IO?.NA;
                SelectedModule = component.IO;
                SelectedProject = component.IO?.NA?.Project;
                return;
            }
        }

        #endregion Route message

        #region Project management

        /// <summary>
        /// The new-project window returns null when the user cancels. Any exception from the window
        /// or from adding is swallowed without logging.
        /// </summary>
        public void NewProject()
        {
            try
            {
                Project project = SingletonBase<AppManager>.This.OpenNewProjectWindow();
                if (project is not null)
                {
                    AddProject(project, true);
                    SingletonBase<ViewManager>.This.ProjectExplorerViewModel.IsActive = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// A null or empty path does nothing. Surrounding quotes are trimmed, so "\"a.IOGP\""
        /// becomes a.IOGP. The duplicate check runs before the existence check. Failures while
        /// reading, parsing, validating or adding become ProjectOpenFailed. Every exception is
        /// logged and shown in a message box, so callers never see one.
        /// </summary>
        public void OpenProject(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                try
                {
                    filePath = filePath.Trim('"');
                    if (IsProjectOverlapped(filePath))
                    {
                        throw new SolmetorException(SolutionManagerCode.ProjectAlreadyExists, filePath);
                    }
                    else if (!File.Exists(filePath))
                    {
                        throw new SolmetorException(AppCode.FileNotFound, filePath);
                    }
                    else
                    {
                        try
                        {
                            string json = File.ReadAllText(filePath);
                            Project project = JsonConvert.DeserializeObject<Project>(json, ProjectParserSettings);
                            // Hands the project the path and the exact text just read. SaveProject
                            // passes the same pair after writing.
                            project.Update(filePath, json);
                            // Runs before AddProject, so a project with an empty, too long or
                            // invalid name is never added to the solution.
                            ValidateName(project.Name);
                            AddProject(project, true);
                            UpdateRecentFiles(filePath);
                            // The last NA is selected when present. Otherwise the project stays
                            // selected from AddProject.
                            SolmetorNA na = project.NAList?.LastOrDefault();
                            if (na != null)
                            {
                                na.IsSelected = true;
                            }
                            SingletonBase<ViewManager>.This.ProjectExplorerViewModel.IsActive = true;
                            SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ProjectOpened, project.Name, filePath);
                        }
                        catch (Exception exp)
                        {
                            throw new SolmetorException(exp, SolutionManagerCode.ProjectOpenFailed, filePath);
                        }
                    }
                }
                catch (Exception exp)
                {
                    SingletonBase<LogService>.This.AddLog(exp, false);
                    MessageBoxUtility.Show(exp, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Creates the target directory if needed, writes the serialized project, then passes the
        /// path and text to the project, records the file as recent and logs it. It returns true on
        /// success. On any failure it logs, shows a message box and returns false, leaving the
        /// recent list unchanged.
        /// </summary>
        public bool SaveProject(Project project, string path)
        {
            try
            {
                try
                {
                    DirectoryUtility.EnsureFileDirectoryExists(path, false);
                    string json = JsonConvert.SerializeObject(project, ProjectParserSettings);
                    File.WriteAllText(path, json);
                    project.Update(path, json);
                    UpdateRecentFiles(path);
                    SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ProjectSaved, project.Name, path);
                    return true;
                }
                catch (Exception exp)
                {
                    throw new SolmetorException(exp, SolutionManagerCode.ProjectSaveFailed, path);
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
                MessageBoxUtility.Show(exp, MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Off the dispatcher thread the call re-enters itself through DispatcherUtility.Invoke.
        /// The index must lie between 0 and Count, otherwise the collection throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void InsertProject(Project project, int index, bool selectionUpdate)
        {
            if (DispatcherUtility.CheckAccess())
            {
                Solution.Projects.Insert(index, project);

                if (selectionUpdate)
                {
                    project.IsSelected = true;
                }
            }
            else
            {
                DispatcherUtility.Invoke(() => { InsertProject(project, index, selectionUpdate); }, _dispatcherPriority);
            }
        }

        /// <summary>
        /// The insert is silently skipped while the project is communicating. UpdateConfiguration
        /// is called after insertion, so it runs with the NA already in NAList.
        /// </summary>
        public void InsertNA(Project project, SolmetorNA na, int index, bool selectionUpdate)
        {
            if (DispatcherUtility.CheckAccess())
            {
                if (!project.IsCommunicating)
                {
                    project.NAList.Insert(index, na);
                    na.UpdateConfiguration();
                    if (selectionUpdate)
                    {
                        na.IsSelected = true;
                    }
                }
            }
            else
            {
                DispatcherUtility.Invoke(() => { InsertNA(project, na, index, selectionUpdate); }, DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Same pattern as InsertNA, gated on the NA's own IsCommunicating flag. Selection is only
        /// set when the insert happens.
        /// </summary>
        public void InsertIO(SolmetorNA na, SolmetorIO io, int index, bool selectionUpdate)
        {
            if (DispatcherUtility.CheckAccess())
            {
                if (!na.IsCommunicating)
                {
                    na.IOExpansionSlot.Insert(index, io);
                    if (selectionUpdate)
                    {
                        io.IsSelected = true;
                    }
                }
            }
            else
            {
                DispatcherUtility.Invoke(() => { InsertIO(na, io, index, selectionUpdate); }, DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Appending is an insert at Count, so dispatching and selection follow InsertProject.
        /// </summary>
        public void AddProject(Project project, bool selectionUpdate)
        {
            InsertProject(project, Solution.Projects.Count, selectionUpdate);
        }

        public void AddNA(Project project, SolmetorNA na, bool selectionUpdate)
        {
            InsertNA(project, na, project.NAList.Count, selectionUpdate);
        }

        public void AddIO(SolmetorNA na, SolmetorIO io, bool selectionUpdate)
        {
            InsertIO(na, io, na.IOExpansionSlot.Count, selectionUpdate);
        }

        /// <summary>
        /// Removes every IO from the NA's expansion slots unless the NA is communicating.
        /// </summary>
        public void ClearIO(SolmetorNA na)
        {
            if (DispatcherUtility.CheckAccess())
            {
                if (!na.IsCommunicating)
                {
                    na.IOExpansionSlot.Clear();
                }
            }
            else
            {
                DispatcherUtility.Invoke(() => { ClearIO(na); }, _dispatcherPriority);
            }
        }

        /// <summary>
        /// Delete SolmetorModel by user.
        /// </summary>
        /// <param name="item">Item for deleting.</param>
        /// <param name="updateSelection">Whether to update selection item after the item is deleted.</param>
        /// <remarks><paramref name="updateSelection"/> is valid at removing item from collection</remarks>
        public void DeleteItem(ISolmetorModel item, bool updateSelection)
        {
            if (item is null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // Nothing is deleted unless the user confirms. A confirmed item that is not a Project,
            // NA or IO is ignored.
            if (SingletonBase<AppManager>.This.ConfirmDeleteItem(item))
            {
                if (item is Project project)
                {
                    CloseProject(project, updateSelection);
                }
                else if (item is SolmetorNA na)
                {
                    DeleteNA(na, updateSelection);
                }
                else if (item is SolmetorIO io)
                {
                    DeleteIO(io, updateSelection);
                }
            }
        }

        /// <summary>
        /// Asks about every unsaved project first. Cancel at any prompt returns false before
        /// anything is saved. Then the projects marked Yes are saved in order, and the first failed
        /// save returns false. This method removes no projects from Solution.
        /// </summary>
        public bool CloseProjects()
        {
            List<Project> saveProjects = new();

            foreach (Project project in Solution.Projects)
            {
                if (HasUnsavedChanges(project))
                {
                    MessageBoxResult result = SingletonBase<AppManager>.This.ConfirmSaveProject(project);
                    if (result is MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                    else if (result is MessageBoxResult.Yes)
                    {
                        saveProjects.Add(project);
                    }
                }
            }

            foreach (Project project in saveProjects)
            {
                if (!SaveProject(project, project.FilePath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Serializes the whole project with the same settings used for files and lets the project
        /// compare that JObject. Each call costs a full serialization.
        /// </summary>
        private bool HasUnsavedChanges(Project project)
        {
            JObject obj = JObject.Parse(JsonConvert.SerializeObject(project, ProjectParserSettings));
            return project.IsChanged(obj);
        }

        /// <summary>
        /// Returns true without closing anything when the project is null, has no solution or is
        /// communicating. It returns false only on Cancel or a failed save. The index is taken
        /// before removal, so SelectNextItem can pick the project that slides into that slot.
        /// </summary>
        public bool CloseProject(Project project, bool updateSelection)
        {
            if (project is not null && project.Solution is not null && !project.IsCommunicating)
            {
                if (HasUnsavedChanges(project))
                {
                    MessageBoxResult result = SingletonBase<AppManager>.This.ConfirmSaveProject(project);
                    if (result is MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                    else if (result is MessageBoxResult.Yes)
                    {
                        if (!SaveProject(project, project.FilePath))
                        {
                            return false;
                        }
                    }
                }

                int index = Solution.Projects.IndexOf(project);
                Solution.Projects.Remove(project);
                SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ProjectClosed, project.Name);

                if (updateSelection)
                {
                    SelectNextItem(Solution, Solution.Projects, index);
                }
            }
            return true;
        }

        /// <summary>
        /// The old index is captured before removal. Selection then moves to the NA that took its
        /// place, the new last NA, or the project when the list becomes empty.
        /// </summary>
        public void DeleteNA(SolmetorNA na, bool updateSelection)
        {
            if (DispatcherUtility.CheckAccess())
            {
                if (na is not null && na.Project is not null && !na.IsCommunicating)
                {
                    Project project = na.Project;
                    int prev = project.NAList.IndexOf(na);
                    project.NAList.Remove(na);
                    if (updateSelection)
                    {
                        SelectNextItem(project, project.NAList, prev);
                    }
                }
            }
            else
            {
                DispatcherUtility.Invoke(() => { DeleteNA(na, updateSelection); }, _dispatcherPriority);
            }
        }

        /// <summary>
        /// Mirrors DeleteNA, but off-thread calls go through BeginInvoke rather than Invoke.
        /// </summary>
        public void DeleteIO(SolmetorIO io, bool updateSelection)
        {
            if (DispatcherUtility.CheckAccess())
            {
                if (io is not null && io.NA is not null && !io.IsCommunicating)
                {
                    SolmetorNA na = io.NA;
                    int prev = na.IOExpansionSlot.IndexOf(io);
                    na.IOExpansionSlot.Remove(io);
                    if (updateSelection)
                    {
                        SelectNextItem(na, na.IOExpansionSlot, prev);
                    }
                }
            }
            else
            {
                DispatcherUtility.BeginInvoke(() =>
                {
                    DeleteIO(io, updateSelection);
                }, _dispatcherPriority);
            }
        }

        /// <summary>
        /// After the move the item is assigned to SelectedItem. That re-derives NA, module and
        /// project only when it was not already selected.
        /// </summary>
        public void MoveUp(ISolmetorModel item)
        {
            if (item is Project project)
            {
                MoveUp(project.Solution.Projects, project);
                SelectedItem = project;
            }
            else if (item is SolmetorNA na)
            {
                MoveUp(na.Project.NAList, na);
                SelectedItem = na;
            }
            else if (item is SolmetorIO io)
            {
                MoveUp(io.NA.IOExpansionSlot, io);
                SelectedItem = io;
            }
        }

        public void MoveDown(ISolmetorModel item)
        {
            if (item is Project project)
            {
                MoveDown(project.Solution.Projects, project);
                SelectedItem = project;
            }
            else if (item is SolmetorNA na)
            {
                MoveDown(na.Project.NAList, na);
                SelectedItem = na;
            }
            else if (item is SolmetorIO io)
            {
                MoveDown(io.NA.IOExpansionSlot, io);
                SelectedItem = io;
            }
        }

        /// <summary>
        /// Skipped entirely while CommandsManager reports communication. Index 0 (already first)
        /// and -1 (not found) cause no move. Example: in [A,B,C], moving C (index 2) calls
        /// Move(2,1) and gives [A,C,B].
        /// </summary>
        public void MoveUp<T>(ObservableCollection<T> list, T target)
        {
            if (SingletonBase<CommandsManager>.This.IsNotCommunicating())
            {
                if (list is null || target is null)
                {
                    return;
                }

                int index = list.IndexOf(target);
                if (index >= 1)
                {
                    list.Move(index, index - 1);
                }
            }
        }

        /// <summary>
        /// Moves when a next position exists. Example: in [A,B,C], A at index 0 gives Move(0,1) and
        /// [B,A,C]. C at index 2 fails 3 &gt; 3, so nothing moves.
        /// </summary>
        public void MoveDown<T>(ObservableCollection<T> list, T target)
        {
            if (SingletonBase<CommandsManager>.This.IsNotCommunicating())
            {
                if (list is null || target is null)
                {
                    return;
                }

                int index = list.IndexOf(target);
                if (list.Count > index + 1)
                {
                    list.Move(index, index + 1);
                }
            }
        }

        /// <summary>
        /// Selects the previous item in tree order, like Up in an expanded tree. That is the
        /// previous sibling's last child when it has children, or the parent when the item is
        /// first.
        /// </summary>
        public void SelectPrevItem(ISolmetorModel item)
        {
            if (item is Project project)
            {
                SelectPrevItem(project);
            }
            else if (item is SolmetorNA na)
            {
                SelectPrevItem(na);
            }
            else if (item is SolmetorIO io)
            {
                SelectPrevItem(io);
            }
        }

        /// <summary>
        /// The first project has nothing before it and is left as is. Otherwise the previous
        /// project's last NA is selected, not that NA's IOs, or the project itself when it has no
        /// NAs. Exceptions are only logged.
        /// </summary>
        private void SelectPrevItem(Project project)
        {
            try
            {
                if (project != project.Solution.Projects.First())
                {
                    int idx = project.Solution.Projects.IndexOf(project);
                    Project prev = project.Solution.Projects[idx - 1];
                    if (prev.NAList.Any())
                    {
                        prev.NAList.Last().IsSelected = true;
                    }
                    else
                    {
                        prev.IsSelected = true;
                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
        }

        private void SelectPrevItem(SolmetorNA na)
        {
            try
            {
                // The first NA moves up to its project. Otherwise the previous NA's last IO is
                // selected, or that NA when its slots are empty.
                if (na == na.Project.NAList.First())
                {
                    na.Project.IsSelected = true;
                }
                else
                {
                    int idx = na.Project.NAList.IndexOf(na);
                    SolmetorNA prev = na.Project.NAList[idx - 1];
                    if (prev.IOExpansionSlot.Any())
                    {
                        prev.IOExpansionSlot.Last().IsSelected = true;
                    }
                    else
                    {
                        prev.IsSelected = true;
                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
        }

        private void SelectPrevItem(SolmetorIO io)
        {
            try
            {
                // The first IO moves up to its NA. Otherwise the preceding IO is selected.
                if (io == io.NA.IOExpansionSlot.First())
                {
                    io.NA.IsSelected = true;
                }
                else
                {
                    int idx = io.NA.IOExpansionSlot.IndexOf(io);
                    io.NA.IOExpansionSlot[idx - 1].IsSelected = true;
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
        }

        /// <summary>
        /// Selects the next item in tree order. A node with children goes to its first child;
        /// otherwise it goes to the following sibling.
        /// </summary>
        public void SelectNextItem(ISolmetorModel item)
        {
            if (item is Project project)
            {
                SelectNextItem(project);
            }
            else if (item is SolmetorNA na)
            {
                SelectNextItem(na);
            }
            else if (item is SolmetorIO io)
            {
                SelectNextItem(io);
            }
        }

        private void SelectNextItem(Project project)
        {
            try
            {
                // A project with NAs goes to its first NA. A project without NAs goes to the next
                // project, and the last empty project selects nothing.
                if (project.NAList.Any())
                {
                    project.NAList.First().IsSelected = true;
                }
                else
                {
                    int idx = project.Solution.Projects.IndexOf(project);
                    if (project.Solution.Projects.Last() != project)
                    {
                        project.Solution.Projects[idx + 1].IsSelected = true;
                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
        }

        private void SelectNextItem(SolmetorNA na)
        {
            try
            {
                // An NA with IOs goes to its first IO. Otherwise it goes to the next NA of the
                // same project; the last NA does not move into the next project.
                if (na.IOExpansionSlot.Any())
                {
                    na.IOExpansionSlot.First().IsSelected = true;
                }
                else
                {
                    int idx = na.Project.NAList.IndexOf(na);
                    if (na.Project.NAList.Last() != na)
                    {
                        na.Project.NAList[idx + 1].IsSelected = true;
                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
        }

        private void SelectNextItem(SolmetorIO io)
        {
            try
            {
                // The last IO of an NA jumps to the following NA, or stays put when its NA is the
                // project's last. Any other IO goes to its next sibling.
                if (io == io.NA.IOExpansionSlot.Last())
                {
                    int idx = io.NA.Project.NAList.IndexOf(io.NA);
                    SolmetorNA next = io.NA.Project.NAList.Skip(idx + 1).FirstOrDefault();
                    if (next is not null)
                    {
                        next.IsSelected = true;
                    }
                }
                else
                {
                    int idx = io.NA.IOExpansionSlot.IndexOf(io);
                    io.NA.IOExpansionSlot[idx + 1].IsSelected = true;
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
        }

        /// <summary>
        /// Picks a selection after a removal at index. Example with 3 items, removing index 1:
        /// list[1], the former third, is selected. Removing index 2: 2 ≥ Count 2, so the last item
        /// is selected. When the list is empty the parent is selected instead.
        /// </summary>
        public void SelectNextItem<T>(ISolmetorModel parent, IList<T> list, int index) where T : ISolmetorModel
        {
            if (!list.Any())
            {
                parent.IsSelected = true;
            }
            else if (list.Count > index)
            {
                var target = list[index];
                target.IsSelected = true;
            }
            else
            {
                var target = list.Last();
                target.IsSelected = true;
            }
        }

        #endregion Project management

        #region Utilities

        /// <summary>
        /// Compares stored FilePath values with the given path, ignoring case and doing no other
        /// normalization. A relative and an absolute spelling of one file do not match.
        /// </summary>
        public bool IsProjectOverlapped(string filePath)
        {
            foreach (var project in Solution.Projects)
            {
                if (string.Compare(project.FilePath, filePath, ignoreCase: true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: "" gives EmptyName. A 65-character name, or one containing '/' or another
        /// character from Path.GetInvalidFileNameChars, gives InvalidName.
        /// </summary>
        public void ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new SolmetorException(AppCode.EmptyName);
            }

            char[] invalidChars = Path.GetInvalidFileNameChars();
            if (name.Length > MaxNameLength || name.IndexOfAny(invalidChars) >= 0)
            {
                throw new SolmetorException(AppCode.InvalidName, MaxNameLength);
            }
        }

        /// <summary>
        /// An IO is judged by its owning NA. Any module that is neither an NA nor an IO returns
        /// false.
        /// </summary>
        public bool ValidationCheck(ISolmetorModule module)
        {
            if (module is SolmetorNA na)
            {
                return ValidationCheck(na);
            }
            else if (module is SolmetorIO io)
            {
                return ValidationCheck(io.NA);
            }
            return false;
        }

        /// <summary>
        /// Stops at the first NA with a validation error. It reports and opens the validation
        /// window for the whole project, not that NA.
        /// </summary>
        public bool ValidationCheck(Project project)
        {
            foreach (SolmetorNA na in project.NAList)
            {
                if (na.HasValidationError)
                {
                    SingletonBase<AppManager>.This.ShowInvalidConfigurationMessageBox(project);
                    SingletonBase<AppManager>.This.OpenValidationCheckWindow(project);
                    return false;
                }
            }
            return true;
        }

        public bool ValidationCheck(SolmetorNA na)
        {
            if (na.HasValidationError)
            {
                SingletonBase<AppManager>.This.ShowInvalidConfigurationMessageBox(na);
                SingletonBase<AppManager>.This.OpenValidationCheckWindow(na);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The rename window result is applied only when it is non-null, meaning not cancelled, and
        /// differs from the current name.
        /// </summary>
        public void Rename(ISolmetorModule module)
        {
            if (module is not null)
            {
                string oldName = module.Name;
                string newName = SingletonBase<AppManager>.This.OpenRenameWindow(oldName);
                if (newName is not null && oldName != newName)
                {
                    module.Name = newName;
                }
            }
        }

        /// <summary>
        /// Puts the file at the front of the list. This method does no de-duplication or trimming
        /// itself.
        /// </summary>
        public void UpdateRecentFiles(string filePath)
        {
            RecentFiles.Insert(0, new RecentFile(filePath));
        }

        /// <summary>
        /// Resets each parameter of the NA through the single-parameter overload below.
        /// </summary>
        public void ParameterResetProjectValue(SolmetorNA na)
        {
            foreach (ICommParam commParam in na.Parameters)
            {
                ParameterResetProjectValue(commParam);
            }
        }

        /// <summary>
        /// An IO holds one parameter object, which is reset only when present.
        /// </summary>
        public void ParameterResetProjectValue(SolmetorIO io)
        {
            if (io.Parameters is not null)
            {
                ParameterResetProjectValue(io.Parameters);
            }
        }

        /// <summary>
        /// An IOParameter resets itself regardless of IsEditable. Other parameters get their
        /// default as project value only when editable. A null parameter is ignored.
        /// </summary>
        public void ParameterResetProjectValue(ICommParam commParam)
        {
            if (commParam is IOParameter ioParam)
            {
                ioParam.SetDefaultValue();
            }
            else if (commParam is not null)
            {
                if (commParam.IsEditable)
                {
                    commParam.SetProjectRawValue(commParam.DefaultValue);
                }
            }
        }

        public void UpdateVersion(ISolmetorModule module, Revision firmwareVersion)
        {
            if (module is SolmetorNA na)
            {
                NAUpdateVersion(na, firmwareVersion);
            }
            else if (module is SolmetorIO io)
            {
                IOUpdateVersion(io, firmwareVersion);
            }
        }

        /// <summary>
        /// Replaces the NA with a product clone for the requested firmware at the same index. It
        /// carries over the comm bus (a failure there is logged but the swap goes on) and a clone
        /// of each IO. The new NA is selected and returned. On any failure or skip, such as no
        /// project, communicating, no clone or NA not in the list, the original NA is returned.
        /// </summary>
        public SolmetorNA NAUpdateVersion(SolmetorNA na, Revision firmwareVersion)
        {
            try
            {
                Project project = na.Project;
                if (project is not null && !project.IsCommunicating)
                {
                    SolmetorNA clone = _productService.NAGetClone(na.RepositoryValue, firmwareVersion);
                    if (clone is not null)
                    {
                        int index = project.NAList.IndexOf(na);
                        if (index != -1)
                        {
                            try
                            {
                                clone.SetCommBus(na.CommBus);
                            }
                            catch (Exception exp)
                            {
                                SingletonBase<LogService>.This.AddLog(exp, false);
                            }
                            foreach (SolmetorIO io in na.IOExpansionSlot)
                            {
                                clone.IOExpansionSlot.Add(io.Clone());
                            }
                            project.NAList.RemoveAt(index);
                            project.NAList.Insert(index, clone);
                            clone.IsSelected = true;
                            return clone;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
            return na;
        }

        /// <summary>
        /// Removes the old IO, then inserts the clone at the same index with selection through
        /// InsertIO. Unlike NAUpdateVersion, it returns null rather than the original when nothing
        /// is replaced.
        /// </summary>
        public SolmetorIO IOUpdateVersion(SolmetorIO io, Revision firmwareVersion)
        {
            try
            {
                SolmetorNA na = io.NA;
                if (na is not null && !na.IsCommunicating)
                {
                    SolmetorIO clone = _productService.IOGetClone(io.RepositoryValue, firmwareVersion);
                    if (clone is not null)
                    {
                        int index = na.IOExpansionSlot.IndexOf(io);
                        if (index != -1)
                        {
                            na.IOExpansionSlot.RemoveAt(index);
                            InsertIO(na, clone, index, true);
                            return clone;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<LogService>.This.AddLog(exp, false);
            }
            return null;
        }

        /// <summary>
        /// One line for the NA itself with count 1, plus one line per IO model name. Example: IOs X
        /// v1, X v2 and Y v1 give X count 2 with the description of v2, and Y count 1. The result
        /// is sorted by model name.
        /// </summary>
        public List<InquiryItem> GetInquiryItems(SolmetorNA na)
        {
            var list = new List<InquiryItem> { new InquiryItem(na.ModelName, 1, na.Description) };
            var inquiryIOs = na.IOExpansionSlot.GroupBy(io => io.ModelName).Select(c => new InquiryItem(c.Key, c.Count(), c.OrderByDescending(x => x.FirmwareVersion).First().Description));
            list.AddRange(inquiryIOs);
            return list.OrderBy(x => x.ModelName).ToList();
        }

        public List<InquiryItem> GetInquiryItems(Project project)
        {
            // NAs are grouped by model name. IOs from all NAs are pooled and grouped separately,
            // so an NA and an IO sharing a model name still give two lines.
            var naInquiryItems = project.NAList.GroupBy(na => na.ModelName).Select(c => new InquiryItem(c.Key, c.Count(), c.OrderByDescending(x => x.FirmwareVersion).First().Description));
            var ioInquiryItems = project.NAList.SelectMany(na => na.IOExpansionSlot, (na, io) => new { na, io }).GroupBy(c => c.io.ModelName, c => c.io).Select(c => new InquiryItem(c.Key, c.Count(), c.OrderByDescending(x => x.FirmwareVersion).First().Description));
            return naInquiryItems.Concat(ioInquiryItems).OrderBy(x => x.ModelName).ToList();
        }

        /// <summary>
        /// True when at least one open project reports IsCommunicating.
        /// </summary>
        public bool IsAnyProjectCommunicating()
        {
            return Solution.Projects.Any(x => x.IsCommunicating);
        }

        #endregion Utilities

        #region Message receiver

        private void OnSettingsUpdateReceived(SettingsUpdateMessage message)
        {
            // Settings may have been replaced, so the binding is told to re-read RecentFiles.
            RaisePropertyChanged(nameof(RecentFiles));
        }

        private void OnSelectedItemUpdateReceived(SelectedItemUpdateMessage message)
        {
            // Messages sent by this manager are skipped. An item that is not an ISolmetorModel
            // becomes null and clears the whole selection.
            if (message.Sender != this)
            {
                SelectedItem = message.Item as ISolmetorModel;
            }
        }

        #endregion Message receiver
    }
}
