/*
 * Where the attribute index sits in a request frame (ByteOffset, BitOffset, Length) and how many
 * attributes the module has (Count), read from the IOData element of the module XML.
 */
using SelriLio;

namespace Register_Configuration
{
    public class AttributeInformation
    {
        public SelriLio.ValueType ValueType { get; set; }
        public DataType DataType { get; set; }
        public int ByteOffset { get; set; }
        public int BitOffset { get; set; }
        public int Length { get; set; }
        public int Count { get; set; }
    }
}
