/*
 * Splash dialog that generates project documentation at the given path through the supplied
 * document service, while a loading message is shown.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;

namespace IOGuide2.ViewModel
{
    internal class DocumentSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly IDocumentService _documentService;
        private readonly Project _project;
        private readonly string _path;

        public DocumentSplashViewModel(IDocumentService documentService, Project project, string path)
            : base()
        {
            _documentService = documentService;
            _project = project;
            _path = path;
            LoadingText = LanguageManager.This.UI["View.DocumentSplash.TextBlock.Loading"];
        }

        protected override Task GetWorkingTask()
        {
            // No cancellation token is passed, so the dialog's cancel does not reach this
            // operation.
            return _documentService.DocumentationAsync(_project, _path);
        }
    }
}
