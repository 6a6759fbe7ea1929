/*
 * A project's list of network adapters that keeps each adapter's Project back-reference in step
 * with membership. It also re-checks bus conflicts and the adapter count whenever the list
 * changes.
 */
using System.Collections.Specialized;
using Common.SolmetorParam.Collections;

namespace IOGuide2.Core.Models
{
    public class NACollection : HierarchicalObservableCollection<Project, SolmetorNA>
    {
        public NACollection(Project owner) : base(owner)
        {
        }

        /// <summary>
        /// An adapter counts as free only while its Project is null.
        /// </summary>
        protected override bool CheckParent(SolmetorNA item) => item.Project == null;

        protected override void ResetParent(SolmetorNA item)
        {
            item.Project = null;
        }

        protected override void SetParent(SolmetorNA item)
        {
            item.Project = Owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Solution is null before the project joins one, so the check is skipped then.
            Owner.Solution?.ValidateCommBusDuplication();
            // Keeps the project's adapter-count parameter equal to the list size.
            Owner.NumberOfNetworkAdapter = this.Count;
            base.OnCollectionChanged(e);
        }
    }
}
