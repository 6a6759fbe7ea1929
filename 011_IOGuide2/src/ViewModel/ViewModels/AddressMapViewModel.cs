/*
 * Shows the address map of the current target NA as a tree, rebuilt in UpdateTreeModel and set to
 * null when no NA is targeted.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Models;

namespace IOGuide2.ViewModel.ViewModels
{
    public class AddressMapViewModel : SelectionSyncViewModel<AddressMapTreeModel>
    {
        public AddressMapViewModel() : base(SingletonBase<Core.Managers.LanguageManager>.This.UI["View.AddressMap.Title"], "AddressMapIcon", "AddressMap")
        {
        }

        protected override void UpdateTreeModel()
        {
            TreeModel = (TargetNA is null) ? null : new AddressMapTreeModel(TargetNA);
        }

    }
}
