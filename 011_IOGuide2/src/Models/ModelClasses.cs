/*
 * Defines three tree-grid models over device data, each mapping a parent to its children by type
 * tests in order, with null marking a leaf. The process-image tree splits an NA into monitoring
 * parameters and expansion slot. The address map goes straight to the slot, and the parameter tree
 * starts from anything that can list its parameters.
 */
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    public class ProcessImageTreeModel : TreeModel<SolmetorNA>
    {
        public ProcessImageTreeModel(SolmetorNA root) : base(root)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            // Wraps the two sections in a new array so they show as two child nodes.
            if (parent is SolmetorNA na)
                return new object[] {na.MonitoringParameters, na.IOExpansionSlot };

            // The monitoring parameters and slot objects serve as their own child collections.
            if (parent is MonitoringParameters monitoringParameters)
                return monitoringParameters;

            if (parent is IOExpansionSlot ioExpansionSlot)
                return ioExpansionSlot;

            if (parent is SolmetorIO solmetorIO)
                return new List<IOImage>() { solmetorIO.Input, solmetorIO.Output }.Where(x => x != null);

            if (parent is IParam param)
                return param.Children;

            return null;
        }
    }
    public class AddressMapTreeModel : TreeModel<SolmetorNA>
    {
        public AddressMapTreeModel(SolmetorNA root) : base(root)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            if (parent is SolmetorNA na)
                return na.IOExpansionSlot;

            if (parent is SolmetorIO solmetorIO)
                return new List<IOImage>() { solmetorIO.Input, solmetorIO.Output }.Where(x => x != null);

            if(parent is IOImage ioImage)
                return ((Param)ioImage).Children;

            return null;
        }
    }
    public class ParameterTreeModel : TreeModel<IHasParameter>
    {
        public ParameterTreeModel(IHasParameter root) : base(root)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            if (parent is IHasParameter hasParam)
                return hasParam.GetParameters();

            if(parent is IParam param)
                return param.Children;

            return null;
        }
    }
}
