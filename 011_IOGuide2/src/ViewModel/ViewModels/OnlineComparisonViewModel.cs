/*
 * Backs a dialog that runs an online comparison for a project or a single network adapter and
 * shows the outcome as a tree. The compare command runs only if the target is not already
 * communicating and passes validation. It then allocates comm ports, runs the comparison through a
 * splash window and releases the ports in a finally block, even when the comparison throws. A
 * result rebuilds the tree and is reported in a message box, while a failure is logged and clears
 * the tree. Whether parameters are compared as well as configuration is stored in user settings,
 * together with the dialog size.
 */
using IOGuide2.Commands;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Models;
using IOGuide2.Core.Managers;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;
using IOGuide2.Services;

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CommMgr = IOGuide2.Managers.CommManager;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "온라인 비교")]
    [ManualHyperlink("en-US", "Online Comparison")]
    internal class OnlineComparisonViewModel : DialogViewModel
    {
        /// <summary>
        /// True while CompareAsync runs; its finally block resets it on every path.
        /// </summary>
        public bool IsAsyncWorking
        {
            get => _isAsyncWorking;
            set => Set(nameof(IsAsyncWorking), ref _isAsyncWorking, value);
        }
        private bool _isAsyncWorking;


        public bool ParamCompareEnabled
        {
            get => Settings.Default.ParameterCompare;
            set 
            {
                // The value lives in settings rather than a backing field, so the change notice is
                // raised by hand. CompareOptions is computed on each read and needs no notice.
                Settings.Default.ParameterCompare = value;
                RaisePropertyChanged(nameof(ParamCompareEnabled));
            }
        }

        public ComparisonOptions CompareOptions
        {
            get
            {
                // With the setting off only the Configuration flag is used; with it on the result
                // is Configuration | Parameter.
                if (!ParamCompareEnabled)
                {
                    return ComparisonOptions.Configuration;
                }
                else
                {
                    return ComparisonOptions.Configuration | 
                           ComparisonOptions.Parameter;
                }
            }
        }


        public ISolmetorModel Target
        {
            get => _target;
            private set
            {
                // Only a Project or a SolmetorNA is accepted. Any other value, null included,
                // fails both type tests and throws, so an unsupported target makes construction
                // fail.
                if (!(value is Project || value is SolmetorNA))
                {
                    throw new InvalidOperationException(nameof(Target));
                }

                _target = value;
            }
        }
        private ISolmetorModel _target;


        public OnlineComparisonTreeModel TreeModel
        {
            get => _treeModel;
            private set => Set(nameof(TreeModel), ref _treeModel, value);
        }
        private OnlineComparisonTreeModel _treeModel;


        public override double Width 
        { 
            get => Settings.Default.OnlineComparisonViewWidth;
            set => Settings.Default.OnlineComparisonViewWidth = value; 
        }


        public override double Height 
        { 
            get => Settings.Default.OnlineComparisonViewHeight; 
            set => Settings.Default.OnlineComparisonViewHeight = value; 
        }


        public ICommand CompareCommand { get; }



        /// <summary>
        /// Shared by both public constructors through this(), so the title and CompareCommand are
        /// always set.
        /// </summary>
        private OnlineComparisonViewModel() : base("OnlineComparisonIcon")
        {
            Title = SingletonBase<LanguageManager>.This.UI["View.OnlineComparison.Title"];

            CompareCommand = new RelayCommand(OnCompareExecuted, CanExecuteCompare);
        }


        public OnlineComparisonViewModel(IComparisonItem comparisonItem) : this()
        {
            if (comparisonItem == null)
            {
                throw new ArgumentNullException(nameof(comparisonItem));
            }

            // If the item's model is not an ISolmetorModel, Target and TreeModel stay null.
            // OnCompareExecuted then matches neither branch and comparing does nothing.
            if (comparisonItem.Model is ISolmetorModel model)
            {
                Target = model;
                TreeModel = new OnlineComparisonTreeModel(comparisonItem);
            }
        }


        /// <summary>
        /// No tree exists until a comparison succeeds.
        /// </summary>
        public OnlineComparisonViewModel(ISolmetorModel target) : this()
        {
            Target = target;
        }


        private async Task CompareAsync()
        {
            try
            {
                IsAsyncWorking = true;

                IComparisonItem comparisonItem = null;

                if (Target is Project project)
                {
                    comparisonItem = await CompareProjectAsync(project, CompareOptions);
                }
                else if (Target is SolmetorNA na)
                {
                    comparisonItem = await CompareNetworkAdapterAsync(na, CompareOptions);
                }

                // The busy state ends before the tree and the message box appear. The finally
                // block resets it again in case an exception occurs earlier.
                IsAsyncWorking = false;
                // A null comparison item clears the tree instead of keeping an old result.
                TreeModel = (comparisonItem != null) ? new OnlineComparisonTreeModel(comparisonItem) : null;

                SingletonBase<AppManager>.This.ShowComparisonResultMessageBox(Target, 
                                                                              comparisonItem, 
                                                                              false, 
                                                                              true);
            }
            catch (Exception ex)
            {
                // Failures, including the SolmetorException built by the helper methods, are
                // logged and not rethrown. This matters because the caller is async void.
                TreeModel = null;
                SingletonBase<LogService>.This.AddLog(ex, false);
            }
            finally
            {
                IsAsyncWorking = false;
            }
        }


        private async Task<ProjectComparisonItem> CompareProjectAsync(Project project, ComparisonOptions compareOptions)
        {
            try
            {
                // Ports are allocated for every adapter in the project, and the finally block
                // releases them whether the comparison returns or throws.
                SingletonBase<CommMgr>.This.AllocateCommPorts(project.NAList);

                // The splash window returns the result directly; the only await in this method is
                // the port release in the finally block.
                return SingletonBase<AppManager>.This.OpenOnlineComparisonSplashWindow(project, 
                                                                                             compareOptions);
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the project name; the finally block still releases
                // the ports afterwards.
                throw new SolmetorException(OnlineComparisonCode.Failed, ex, project.Name);
            }
            finally
            {
                await SingletonBase<CommMgr>.This.ReleaseCommPorts(project.NAList);
            }
        }


        private async Task<NAComparisonItem> CompareNetworkAdapterAsync(SolmetorNA na, ComparisonOptions compareOptions)
        {
            try
            {
                // The allocated port is attached to the adapter for the comparison. The finally
                // block releases the bus and then detaches the port by setting it to null.
                na.SetCommPort(SingletonBase<CommMgr>.This.AllocateCommPort(na.CommBus));

                return SingletonBase<AppManager>.This.OpenOnlineComparisonSplashWindow(na, 
                                                                                             compareOptions);
            }
            catch (Exception ex)
            {
                throw new SolmetorException(OnlineComparisonCode.Failed, ex, na.DisplayName);
            }
            finally
            {
                await SingletonBase<CommMgr>.This.ReleaseCommPortAsync(na.CommBus);
                na.SetCommPort(null);
            }
        }


        /// <summary>
        /// A failed check skips comparing with no message. A project needs no CommBus check, while
        /// an adapter without a bus is skipped.
        /// </summary>
        private async void OnCompareExecuted(object obj)
        {
            if (Target is Project project)
            {
                if (!project.IsCommunicating &&
                     SingletonBase<SolutionManager>.This.ValidationCheck(project))
                    await CompareAsync();
            }
            else if (Target is SolmetorNA na)
            {
                if (na.CommBus != null                         &&
                           !na.IsCommunicating                 &&
                     SingletonBase<SolutionManager>.This.ValidationCheck(na))
                    await CompareAsync();
            }
        }


        /// <summary>
        /// For an adapter the command is enabled whenever it has a bus, and its communicating state
        /// is checked only on execute. For a project or a null target it depends on CommandsManager
        /// reporting no communication.
        /// </summary>
        public bool CanExecuteCompare()
        {
            if (Target is SolmetorNA na)
            {
                return na.CommBus != null;
            }
            return SingletonBase<CommandsManager>.This.IsNotCommunicating();
        }
    }
}
