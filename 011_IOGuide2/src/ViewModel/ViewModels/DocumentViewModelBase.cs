/*
 * Tags a dockable pane as a document by adding IDocumentViewModel, with no state of its own.
 */
using GalaSoft.MvvmLight;

namespace IOGuide2.ViewModel.ViewModels
{
    /// <summary>
    /// ドキュメントViewModelの基底クラス
    /// </summary>
    public class DocumentViewModelBase : AnchorableViewModelBase, IDocumentViewModel
    {
        /// <summary>
        /// Passes all three arguments unchanged to the base constructor.
        /// </summary>
        public DocumentViewModelBase(string title, string icon, string contentId) : base(title, icon, contentId)
        { }
    }
}
