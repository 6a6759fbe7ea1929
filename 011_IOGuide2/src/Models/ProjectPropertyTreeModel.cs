/*
 * Shows project settings as a property tree. The monitoring interval and power module validation
 * rows are separate property objects that can be edited. The file path and network adapter count
 * rows are taken straight from the project.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    public class ProjectPropertyTreeModel : PropertyTreeModel<Project>
    {
        public MonitoringIntervalProperty MonitoringIntervalProperty { get; }

        public PowerModuleConfigurationValidationProperty PowerModuleConfigurationValidationProperty { get; }

        public ProjectPropertyTreeModel(Project project, bool isEditable) : base(project, isEditable)
        {
            // Both property objects start from the project's current values. Edits stay in them
            // until ApplyChangesTo copies them back.
            MonitoringIntervalProperty = new MonitoringIntervalProperty(project.MonitoringInterval);
            PowerModuleConfigurationValidationProperty = new PowerModuleConfigurationValidationProperty(project.PowerModuleConfigurationValidation);
        }

        public override bool ApplyChangesTo(Project project)
        {
            if (IsEditable)
            {
                project.MonitoringInterval = MonitoringIntervalProperty.RawValue;
                project.PowerModuleConfigurationValidation = PowerModuleConfigurationValidationProperty.RawValue;
            }
            return true;
        }

        public override IEnumerable GetRootChildren()
        {
            // Root children are returned in this order, with the project's own rows first.
            return new List<ISpecParam>
            {
                Root.FilePathProperty,
                Root.NumberOfNetworkAdapterProperty,
                MonitoringIntervalProperty,
                PowerModuleConfigurationValidationProperty,
            };
        }
    }
}
