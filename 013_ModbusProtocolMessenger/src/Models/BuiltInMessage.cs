/*
 * An immutable request preset that holds a name, function code, start address and point count,
 * plus how the reply is shown: display mode, word swap and trim length. All values are fixed by
 * the constructor.
 */
namespace ModbusProtocolMessenger.Models
{
    public class BuiltInMessage
    {
        public string Name { get; }
        public byte FunctionCode { get; }
        public ushort Address { get; }
        public ushort Quantity { get; }
        public DisplayMode DisplayMode { get; }
        public bool SwapWord { get; }
        public ushort TrimLength { get; }

        public BuiltInMessage(string name, byte functionCode, ushort address, ushort quantity, DisplayMode displayMode, bool swapWord, ushort trimLength)
        {
            Name = name;
            FunctionCode = functionCode;
            Address = address;
            Quantity = quantity;
            DisplayMode = displayMode;
            TrimLength = trimLength;
            SwapWord = swapWord;
        }
    }
}
