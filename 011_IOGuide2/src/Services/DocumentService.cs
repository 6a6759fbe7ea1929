/*
 * Shared base of project exports to a document type TDocument. A subclass writes the file in
 * SaveAs and supplies a writer for each page kind: project overview, project inquiry, and the
 * overview, image view, address map, parameter and inquiry pages of each network adapter.
 * DocumentationAsync runs SaveAs on a worker thread, wraps failures and logs success. Header and
 * text lookups prepend fixed prefixes to localized resource keys. GetNAListViewImage renders the
 * one shared list view control on the UI thread into a bitmap.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.View.Controls;

namespace IOGuide2.Services
{
    /// <summary>
    /// Base of the project report exports: the pages each format writes, their headers and texts, and the picture
    /// of a network adapter with its modules.
    /// </summary>
    public abstract class DocumentService<TDocument> : IDocumentService
    {
        /// <summary>
        /// These prefixes are joined to short keys. For example, TextDictionary["Name"] looks up
        /// "Document.Text.Name", and GetAddressMapHeader looks up "Document.Header.AddressMap".
        /// </summary>
        public const string TEXT_KEY_PATH = "Document.Text.";
        public const string HEADER_KEY_PATH = "Document.Header.";

        protected readonly IImageService _imageService;
        protected readonly ISettingsService _settingsService;
        private readonly VirtualNAListView _virtualNAListView;

        public abstract string FileFilter { get; }

        /// <summary>
        /// Localized column and label texts by key (Name, ModelName, Description, ...).
        /// </summary>
        protected TextTable TextDictionary { get; } = new TextTable();

        protected DocumentService(IImageService imageService, ISettingsService settingsService, VirtualNAListView virtualNAListView)
        {
            _imageService = imageService;
            _settingsService = settingsService;
            _virtualNAListView = virtualNAListView;
        }

        public abstract void SaveAs(Project project, string path);

        /// <summary>
        /// SaveAs runs on the thread pool. Any exception except SolmetorException is wrapped with
        /// CreateFailed and the path, while a SolmetorException passes through unchanged. The
        /// Created log entry is written only when SaveAs returns normally.
        /// </summary>
        public Task DocumentationAsync(Project project, string path) => Task.Run(() =>
        {
            try
            {
                SaveAs(project, path);
            }
            catch (Exception ex) when (ex is not SolmetorException)
            {
                throw new SolmetorException(ex, DocumentServiceCode.CreateFailed, path);
            }
            LogService.This.AddLog(DocumentServiceCode.Created, path);
        });

        protected abstract void ProjectOverviewPage(TDocument document, Project project);

        protected abstract void NetworkAdapterOverviewPage(TDocument document, int index, SolmetorNA na);

        protected abstract void ImageViewPage(TDocument document, int index, SolmetorNA na);

        protected abstract void AddressMapPage(TDocument document, int index, SolmetorNA na);

        protected abstract void ParametersPage(TDocument document, int index, SolmetorNA na);

        protected abstract void InquiryPage(TDocument document, int index, SolmetorNA na);

        protected abstract void ProjectInquiryPage(TDocument document, Project project);

        protected string GetProjectHeader() => LanguageManager.This.UI[HEADER_KEY_PATH + "Project"];

        protected string GetProjectInquiryHeader() => LanguageManager.This.UI[HEADER_KEY_PATH + "ProjectInquiry"];

        protected string GetNetworkAdapterHeader(int index) => GetHeader("NetworkAdapter", index);

        protected string GetImageViewHeader(int index) => GetHeader("ImageView", index);

        protected string GetAddressMapHeader(int index) => GetHeader("AddressMap", index);

        protected string GetParametersHeader(int index) => GetHeader("Parameters", index);

        protected string GetInquiryHeader(int index) => GetHeader("Inquiry", index);

        /// <summary>
        /// Formats the localized header for the key, passing the adapter index as the format
        /// argument.
        /// </summary>
        private static string GetHeader(string key, int index) => LanguageManager.This.UI.Format(HEADER_KEY_PATH + key, index);

        protected static string GetModuleName(ISolmetorModule module) => module.DisplayName;

        /// <summary>
        /// Returns null when the adapter has no TotalModuleSize.
        /// </summary>
        protected static string GetModuleSize(SolmetorNA na) => na.TotalModuleSize?.Description;

        /// <summary>
        /// Renders the network adapter with its modules as the image view shows them (on the UI thread).
        /// </summary>
        protected System.Drawing.Bitmap GetNAListViewImage(SolmetorNA na)
        {
            // Off the UI thread, the method calls itself synchronously through the dispatcher and
            // returns that result, because the WPF control may only be used on its own thread.
            // Calls also take turns on that one thread, which matters because every call reuses
            // the same control and replaces its DataContext.
            if (!DispatcherUtility.CheckAccess())
            {
                System.Drawing.Bitmap bitmap = null;
                DispatcherUtility.Invoke(() => bitmap = GetNAListViewImage(na));
                return bitmap;
            }

            _virtualNAListView.DataContext = na;
            // Measuring with unbounded space gives the control its natural size. Arranging at that
            // size and then calling UpdateLayout settles DesiredSize before rendering.
            _virtualNAListView.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _virtualNAListView.Arrange(new Rect(_virtualNAListView.DesiredSize));
            _virtualNAListView.UpdateLayout();

            var size = _virtualNAListView.DesiredSize;
            // At 96 DPI one layout unit is one pixel. Sizes round up and never drop below 1: for
            // example, 312.4 by 0 becomes 313 by 1, since a bitmap cannot have a zero size.
            var target = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height)), 96, 96, PixelFormats.Pbgra32);
            target.Render(_virtualNAListView);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(target));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            // A GDI+ bitmap read from a stream needs that stream for its whole life. So a copy is
            // returned, and the temporary bitmap and the stream are disposed here.
            using var image = new System.Drawing.Bitmap(stream);
            return new System.Drawing.Bitmap(image);
        }

        protected class TextTable
        {
            public string this[string key] => LanguageManager.This.UI[TEXT_KEY_PATH + key];
        }
    }
}
