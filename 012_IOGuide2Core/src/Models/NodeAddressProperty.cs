/*
 * Byte property for a node address that starts at the range minimum. It can be edited only when
 * the range spans more than one address.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

public class NodeAddressProperty : ByteSpecParam
{
    public NodeAddressProperty(NodeRange nodeRange) : base(SingletonBase<LanguageManager>.This.UI?["Model.CommBus.RTU.Property.NodeAddress.Name"], nodeRange.Min)
    {
        IsEditable = nodeRange.Length > 1;
        Validator = new NodeAddressRangeValidator(nodeRange);
    }
}
