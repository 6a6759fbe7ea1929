/*
 * Byte range validator built from a NodeRange's bounds, passing the range's ToString text to the
 * base.
 */
using Common.SolmetorParam.Validators;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class NodeAddressRangeValidator : RangeValidator<byte>
    {
        public NodeAddressRangeValidator(NodeRange byteRange) : base(byteRange.Min, byteRange.Max, byteRange.ToString()) { }
    }
}
