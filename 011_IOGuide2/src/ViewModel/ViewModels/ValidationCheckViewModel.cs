/*
 * Shows the validation check results for one model in a tree, with the window size kept in
 * application settings.
 */
using Common.Controls.TreeGridControl;
using IOGuide2.Core;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Models;
using System;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "유효성 검사")]
    [ManualHyperlink("en-US", "Validation Check")]
    class ValidationCheckViewModel : DialogViewModel
    {
        public ISolmetorModel Target { get; private set; }
        public ValidationCheckTreeModel TreeModel { get; }

        public override double Width
        {
            get { return Properties.Settings.Default.ValidationCheckViewWidth; }
            set { Properties.Settings.Default.ValidationCheckViewWidth = value; }
        }
        public override double Height
        {
            get { return Properties.Settings.Default.ValidationCheckViewHeight; }
            set { Properties.Settings.Default.ValidationCheckViewHeight = value; }
        }

        /// <summary>
        /// The target is required; the tree model is built from it once, when the dialog is
        /// constructed.
        /// </summary>
        public ValidationCheckViewModel(ISolmetorModel target) : base("ValidationCheckIcon")
        {
            Target = target ?? throw new ArgumentNullException(nameof(target));
            TreeModel = new ValidationCheckTreeModel(Target);
            Title = Core.Models.SingletonBase<LanguageManager>.This.UI["View.ValidationCheck.Title"];
        }
    }
}
