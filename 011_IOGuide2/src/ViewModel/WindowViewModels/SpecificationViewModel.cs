/*
 * View model for the specification viewer window. Open turns an absolute path into the Uri the
 * view displays, attaching a fragment when the path is a file. The window title follows the Uri's
 * file name, and the window size is stored in SpecificationSettings.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;
using IOGuide2.Properties;

namespace IOGuide2.ViewModel.WindowViewModels
{
    public class SpecificationViewModel : ViewModelBase
    {
        private Uri _uri;

        public Uri Uri
        {
            get => _uri;
            set
            {
                _uri = value;
                RaisePropertyChanged(nameof(Uri));
                // Title is derived from Uri, so it is raised alongside.
                RaisePropertyChanged(nameof(Title));
            }
        }

        public double Width
        {
            // Reads and writes go straight to the settings without change notification.
            get => SpecificationSettings.Default.WindowWidth;
            set => SpecificationSettings.Default.WindowWidth = value;
        }

        public double Height
        {
            get => SpecificationSettings.Default.WindowHeight;
            set => SpecificationSettings.Default.WindowHeight = value;
        }

        public string Title
        {
            get
            {
                // No Uri, or an empty local path, gives DefaultTitle alone. A file Uri ending in
                // spec.pdf gives DefaultTitle followed by " - spec.pdf".
                if (string.IsNullOrEmpty(Uri?.LocalPath))
                {
                    return DefaultTitle;
                }
                return DefaultTitle + " - " + Path.GetFileName(Uri.LocalPath);
            }
        }

        public string DefaultTitle { get; internal set; }

        public void Open(string path, string fragment)
        {
            // A relative or malformed path leaves Uri unchanged.
            if (Uri.TryCreate(path, UriKind.Absolute, out var uri))
            {
                if (uri.IsFile)
                {
                    // The file Uri is rebuilt so the fragment can be attached; UriBuilder adds the
                    // leading '#'.
                    var uriBuilder = new UriBuilder
                    {
                        Scheme = Uri.UriSchemeFile,
                        Host = null,
                        Path = path,
                        Fragment = fragment
                    };
                    Uri = uriBuilder.Uri;
                }
                else
                {
                    // A non-file Uri is used as parsed, and the fragment argument is not applied.
                    Uri = uri;
                }
            }
        }
    }
}
