/*
 * One parameter row of the module, as XmlParser reads it: where its value sits in the request and
 * reply (offsets, lengths, sizes), how it is accessed and shown, and, for an ADD record, one entry
 * per field in the *List arrays. Value/ValueList hold what was read, InputValue/InputValueList what
 * the user typed, EnumKeyValue the chosen entry of an Enum row. The properties that change while
 * the row is shown raise change notifications.
 */
using System.Collections.Generic;
using System.Windows;
using SelriLio;

namespace _5904_ConfigurationTool
{
    public class IOData : SelriLio.ViewModel
    {
        private string value;
        private string inputValue;
        private string[] valueList;
        private string[] inputValueList;
        private Dictionary<int, string> entryList;
        private Representation representation;

        public override void InitializeViewModel()
        {
        }

        public string Name { get; set; }
        public string[] NameList { get; set; }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; NotifyPropertyChanged("Value"); }
        }

        public string InputValue
        {
            get { return inputValue; }
            set { inputValue = value; NotifyPropertyChanged("InputValue"); }
        }

        public string[] ValueList
        {
            get { return valueList; }
            set { valueList = value; NotifyPropertyChanged("ValueList"); }
        }

        public string[] InputValueList
        {
            get { return inputValueList; }
            set { inputValueList = value; NotifyPropertyChanged("InputValueList"); }
        }

        public Dictionary<int, string> EntryList
        {
            get { return entryList; }
            set { entryList = value; NotifyPropertyChanged("EntryList"); }
        }

        /// <summary>
        /// HEX rows show a "0x" column before each ADD field, PURE rows hide it.
        /// </summary>
        public Representation Representation
        {
            get { return representation; }
            set
            {
                representation = value;
                NotifyPropertyChanged("Representation");
                NotifyPropertyChanged("HexVisible");
            }
        }

        public GridLength HexVisible
        {
            get { return Representation == Representation.HEX ? GridLength.Auto : new GridLength(0); }
        }

        public int Attribute { get; set; }
        public AccessMode AccessMode { get; set; }
        public bool IsReadEnabled { get; set; }
        public bool IsWriteEnabled { get; set; }
        public bool AvailableALL { get; set; }
        public bool IsCheckALL { get; set; }
        public SelriLio.ValueType ValueType { get; set; }
        public DataType DataType { get; set; }
        public string EnumName { get; set; }
        public int EnumKeyValue { get; set; }
        public int ByteOffset { get; set; }
        public int[] ByteOffsetList { get; set; }
        public int BitOffset { get; set; }
        public int[] BitOffsetList { get; set; }
        public bool IsVariableSize { get; set; }
        public bool[] IsVariableSizeList { get; set; }
        public int Length { get; set; }
        public int[] LengthList { get; set; }
        public int MaxLength { get; set; }
        public int[] MaxLengthList { get; set; }
        public int TotalOffset { get; set; }
        public int TotalSize { get; set; }
    }
}
