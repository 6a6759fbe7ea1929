/*
 * Observable list of communication parameters for a network adapter, with nothing added to
 * ObservableCollection.
 */
using System.Collections.ObjectModel;
using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
    public sealed class NAParameter : ObservableCollection<ICommParam>
    {

    }
}
