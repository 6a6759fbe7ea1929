/*
 * Represents one register entry in the configuration list: its name, where it sits in the register
 * data (byte offset, bit offset, length), its type and representation, its initial value and, for
 * enumerated entries, the value-to-text choices. Value and InputValue raise change notifications
 * so bound views refresh; the other properties do not.
 */
using System.Collections.Generic;
using SelriLio;

namespace Register_Configuration
{
    public class IOData : SelriLio.ViewModel
    {
        public IOData()
        {            
        }

        /// <summary>
        /// Resets every field to a blank default. Callers run it right after construction, because
        /// the constructor sets nothing and EntryList would otherwise be null.
        /// </summary>
        public override void InitializeViewModel()
        {
            Name = string.Empty;
            Value = string.Empty;
            // Assigns the field directly, so no InputValue notification is raised here.
            inputValue = string.Empty;
            InitValue = 0.ToString();
            ValueType = SelriLio.ValueType.Byte;
            DataType = SelriLio.DataType.Enum;
            ByteOffset = 0;
            BitOffset = 0;
            Length = 0;            
            Attribute = 0;
            EntryList = new Dictionary<int, string>();
            EnumKeyValue = 0;

            Representation = SelriLio.Representation.PURE;
        }

        public string Name { get; set; }

        private string value;
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
                NotifyPropertyChanged("Value");
            }
        }

        private string inputValue;
        public string InputValue
        {
            get
            {
                return inputValue;
            }
            set
            {
                inputValue = value;
                NotifyPropertyChanged("InputValue");
            }
        }

        public Representation Representation { get; set; }
        public string InitValue { get; set; }
        public SelriLio.ValueType ValueType { get; set; }
        public DataType DataType { get; set; }
        public int ByteOffset { get; set; }
        public int BitOffset { get; set; }
        public int Length { get; set; }
        public int Attribute { get; set; }
        public Dictionary<int, string> EntryList { get; set; }
        public int EnumKeyValue { get; set; }
    }
}
