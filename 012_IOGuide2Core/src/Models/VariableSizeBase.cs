/*
 * Base for sizes that can change at run time. Init snapshots the full input and output image
 * parameter lists, and Update rebuilds each image's child list from that snapshot, keeping only
 * parameters the current variable size allows. Update runs on the dispatcher thread: it resets the
 * output to its default, raises the notifications views bind to, then calls UpdateConfiguration on
 * IO.NA when present. UpdatedAction is a static hook shared by all instances and fired by
 * InvokeUpdatedAction.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace IOGuide2.Core.Models
{
    public abstract class VariableSizeBase : DataSize, IVariableDataSize
    {
        public abstract string Description { get; }
        public abstract byte InputVariableSize { get; }
        public abstract byte OutputVariableSize { get; }
        public static Action<SolmetorIO, string, string> UpdatedAction { get; set; }
        public IParam[] InputImageParams { get; private set; }
        public IParam[] OutputImageParams { get; private set; }

        public override void Init()
        {
            // The snapshot must be taken before any Update, because Update clears the live
            // children and refills them from these arrays. Without it, hidden parameters could
            // never return.
            InputImageParams = IO?.Input?.Children?.ToArray();
            OutputImageParams = IO?.Output?.Children?.ToArray();
            Update();
        }

        public void Update()
        {
            if (DispatcherUtility.CheckAccess())
            {
                // The output returns to its default value on every size change.
                if (IO.Output != null)
                    IO.Output.ProjectRawValue = IO.Output.DefaultValue;
                UpdateInputLength();
                UpdateOutputLength();
                IO.NA?.UpdateConfiguration();
            }
            else
            {
                // Re-enters through DispatcherUtility.Invoke at Send priority, so the branch above
                // runs where CheckAccess passes.
                DispatcherUtility.Invoke(() => Update(), DispatcherPriority.Send);
            }
        }

        private void UpdateInputLength()
        {
            if (IO.Input != null)
            {
                IO.Input.RaiseProjectValueChanged();
                IO.Input.RaisePropertyChanged(nameof(IParam.DisplayName));
                UpdateChildrenVisibility(IO.Input.Children, InputImageParams, InputVariableSize);
                IO.RaisePropertyChanged(nameof(SolmetorIO.InputLength));
            }
        }

        private void UpdateOutputLength()
        {
            if (IO.Output != null)
            {
                IO.Output.RaiseProjectValueChanged();
                IO.Output.RaisePropertyChanged(nameof(IParam.DisplayName));
                UpdateChildrenVisibility(IO.Output.Children, OutputImageParams, OutputVariableSize);
                IO.RaisePropertyChanged(nameof(SolmetorIO.OutputLength));
            }
        }

        private void UpdateChildrenVisibility(IList<IParam> children, IParam[] paramList, int size)
        {
            if (children != null)
            {
                // Children are cleared and rebuilt each time. Their order follows the snapshot,
                // and anything added to children elsewhere is dropped.
                children.Clear();
                var paramWhere = paramList?.Where(x => IsVisibleChildren(x, size));
                if (paramWhere != null)
                {
                    foreach (var param in paramWhere)
                    {
                        // Offsets are set before each parameter is added, so subclasses such as
                        // SerialSize can remap every visible parameter to the new layout.
                        SetByteOffset(param);
                        children.Add(param);
                    }
                }
            }
        }

        protected virtual bool IsVisibleChildren(IParam param, int size)
        {
            var variableSize = param.GetVariableSize();
            // A parameter with no variable size always shows; otherwise its size must be at most
            // the limit. For example, a limit of 8 shows sizes 4 and 8 but hides 16.
            return variableSize == null || variableSize.Size <= size;
        }

        protected virtual void SetByteOffset(IParam param)
        {

        }

        public void InvokeUpdatedAction(string oldDescription)
        {
            // oldDescription must be captured before the change, because the new text is read from
            // Description at this point.
            UpdatedAction?.Invoke(IO, oldDescription, Description);
        }
    }
}
