using System.Threading.Tasks;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;

namespace IOGuide2.ViewModel.Components
{
    /// <summary>
    /// Dialog of a component (e.g. a temperature controller) that talks to the device while it is open.
    /// </summary>
    public interface IComponentViewModel : IDialogContext
    {
        IComponent Component { get; }

        Task InitializeAsync();

        Task CleanUpAsync();
    }
}
