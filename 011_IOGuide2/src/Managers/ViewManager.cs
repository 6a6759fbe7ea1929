/*
 * Singleton that holds the dock panel view models and persists the dock layout. Load builds the
 * tool and document lists on the dispatcher. The layout methods take the dock layout serializer
 * and move layout XML between it and either the layout file or an in-memory default. Each layout
 * method logs its exceptions instead of throwing, so callers continue after a failed save, load or
 * reset.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using AvalonDock.Layout.Serialization;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using IOGuide2.Services;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.Managers
{
    public class ViewManager : SingletonBase<ViewManager>, ILoadableManager
    {
        #region Properties
        /// <summary>
        /// Tools followed by Documents, filled by Load; null until Load runs.
        /// </summary>
        public IViewModel[]             Views               { get; private set; }
        public ToolViewModelBase[]      Tools               { get; private set; }
        public DocumentViewModelBase[]  Documents           { get; private set; }

        /// <summary>
        /// Each view model property resolves from SimpleIoc on every read rather than being stored
        /// here.
        /// </summary>
        public ImageViewModel           ImageViewModel      => SimpleIoc.Default.GetInstance<ImageViewModel>();
        public HomepageViewModel        HomepageViewModel   => SimpleIoc.Default.GetInstance<HomepageViewModel>();

        public ProcessImageViewModel    ProcessImageViewModel   => SimpleIoc.Default.GetInstance<ProcessImageViewModel>();
        public ParameterViewModel       ParameterViewModel      => SimpleIoc.Default.GetInstance<ParameterViewModel>();
        public AddressMapViewModel      AddressMapViewModel     => SimpleIoc.Default.GetInstance<AddressMapViewModel>();

        public ProjectExplorerViewModel ProjectExplorerViewModel    => SimpleIoc.Default.GetInstance<ProjectExplorerViewModel>();
        public NAExplorerViewModel      NAExplorerViewModel         => SimpleIoc.Default.GetInstance<NAExplorerViewModel>();
        public IOExplorerViewModel      IOExplorerViewModel         => SimpleIoc.Default.GetInstance<IOExplorerViewModel>();
        public LogViewModel             LogViewModel                => SimpleIoc.Default.GetInstance<LogViewModel>();

        private object _activeContent;
        public object ActiveContent
        {
            get => _activeContent;
            set => Set(ref _activeContent, value);
        }
        #endregion

        #region Constructors
        private ViewManager() { }
        #endregion

        #region Methods
        public void Load()
        {
            // Send is the highest dispatcher priority, so the arrays are built on the UI thread
            // ahead of other queued work.
            DispatcherUtility.Invoke(() =>
            {
                Tools       = new ToolViewModelBase[] { LogViewModel, NAExplorerViewModel, IOExplorerViewModel, ProjectExplorerViewModel };
                Documents   = new DocumentViewModelBase[] { HomepageViewModel, ImageViewModel, ProcessImageViewModel, ParameterViewModel, AddressMapViewModel };
                Views       = Tools.Concat<IViewModel>(Documents).ToArray();
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Serializes the layout as it currently stands into bytes for ResetLayout; called before
        /// LoadLayout, it captures the built-in arrangement. Returns null if serialization fails.
        /// </summary>
        internal byte[] GetDefaultLayout(XmlLayoutSerializer serializer)
        {
            try
            {
                using var stream = new MemoryStream();
                serializer.Serialize(stream);
                return stream.ToArray();
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
                return default;
            }
        }

        internal void LoadLayout(XmlLayoutSerializer serializer)
        {
            try
            {
                // With no saved file, the current layout is kept as is.
                if (File.Exists(PathUtility.LayoutFilePath))
                {
                    using var stream = new StreamReader(PathUtility.LayoutFilePath);
                    serializer.Deserialize(stream);

                    // The first visible document, in the order Load lists them, becomes active and
                    // selected; if none is visible, nothing is selected. Documents must already be
                    // set by Load.
                    if (Documents.FirstOrDefault(x => x.IsVisible) is IViewModel viewModel)
                    {
                        viewModel.IsActive = true;
                        viewModel.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }

        internal void SaveLayout(XmlLayoutSerializer serializer)
        {
            try
            {
                // The directory is created first so that writing to a not-yet-existing layout path
                // does not fail.
                DirectoryUtility.EnsureFileDirectoryExists(PathUtility.LayoutFilePath, false);
                // StreamWriter replaces any existing contents of the layout file.
                using var stream = new StreamWriter(PathUtility.LayoutFilePath);
                serializer.Serialize(stream);
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }

        internal void ResetLayout(XmlLayoutSerializer serializer, byte[] data)
        {
            try
            {
                // Null data, as returned by a failed GetDefaultLayout, throws here and is only
                // logged.
                using var stream = new MemoryStream(data);
                serializer.Deserialize(stream);
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }
        #endregion
    }
}
