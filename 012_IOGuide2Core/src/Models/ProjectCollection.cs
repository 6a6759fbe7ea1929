/*
 * A solution's list of projects that keeps each project's Solution back-reference in step with
 * membership. It also re-runs the solution-wide bus conflict check on every change.
 */
using System.Collections.Specialized;
using Common.SolmetorParam.Collections;

namespace IOGuide2.Core.Models
{
    public class ProjectCollection : HierarchicalObservableCollection<Solution, Project>
    {
        public ProjectCollection(Solution owner) : base(owner)
        {
        }

        /// <summary>
        /// A project counts as free only while its Solution is null.
        /// </summary>
        protected override bool CheckParent(Project item) => item.Solution == null;

        protected override void ResetParent(Project item)
        {
            item.Solution = null;
        }

        protected override void SetParent(Project item)
        {
            item.Solution = Owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Validation runs before the base method raises CollectionChanged, so subscribers see
            // updated validation flags.
            Owner.ValidateCommBusDuplication();
            base.OnCollectionChanged(e);
        }
    }
}
