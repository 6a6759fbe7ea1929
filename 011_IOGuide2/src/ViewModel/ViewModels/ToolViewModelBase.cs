using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;

namespace IOGuide2.ViewModel.ViewModels
{
    /// <summary>
    /// Anchorable pane을 표현할 ViewModel의 기본형식
    /// </summary>
    public class ToolViewModelBase : AnchorableViewModelBase, IToolViewModel
    {
        public ToolViewModelBase(string paneName, string title, string icon, string contentId)
            :base(title, icon, contentId)
        {
            PaneName = paneName;
        }

        /// <summary>
        /// Anchorable pane의 배치영역 이름
        /// </summary>
        public string PaneName { get; }
    }
}
