/*
 * Abstract base for an IO's input or output image parameter. It passes the bytes to IOData, tags
 * them with the channel type, and uses IOImageConverter for conversion. It also tracks address
 * data whose internal setters raise change notifications. GetWordAddress turns a byte address plus
 * a bit into word/bit text.
 */
using CommonServiceLocator;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using Common.SolmetorParam.Localizes;
using IOGuide2.Core.Converters;

namespace IOGuide2.Core.Models
{
    public abstract class IOImage : IOData
    {
        private int[] _addressList;
        private int _address;
        [JsonIgnore]
        public abstract byte ImageLength { get; }
        [JsonIgnore]
        public abstract string DisplayName { get; }

        [JsonIgnore]
        public SolmetorIO IO { get; internal set; }
        [JsonIgnore]
        public int[] AddressList
        {
            get => _addressList;
            internal set
            {
                _addressList = value;
                RaisePropertyChanged(nameof(AddressList));
            }
        }
        [JsonIgnore]
        public int Address
        {
            get => _address;
            internal set
            {
                _address = value;
                RaisePropertyChanged(nameof(Address));
                // WordAddress is derived from Address, so its change is raised here too; otherwise
                // bound views would keep the old word text.
                RaisePropertyChanged(nameof(WordAddress));
            }
        }
        [JsonIgnore]
        public string WordAddress => GetWordAddress(Address, 0);

        public IOImage(string name, byte[] projectRawValue, bool isEditable, string channelType) : base(name, projectRawValue, isEditable)
        {
            Tag = new ParamInfo(channelType, null, 0, null, null, null);
            Converter = SingletonConverter<IOImageConverter, byte[], string>.This;
        }

        public static string GetWordAddress(int address, int bitAddress)
        {
            // There are two bytes per word, and an odd byte address shifts the bit up by 8. For
            // example, address 5 with bit 3 gives word 2, bit 11, printed as "0x0002/0B". Bit 20
            // on address 4 carries into the next word as "0x0003/04".
            int wordAddress = address / 2;
            if (address % 2 == 1)
                bitAddress += 8;
            return $"{"0x"}{wordAddress + bitAddress / 16:X4}/{bitAddress % 16:X2}";
        }

        public override void Localize(ILocalizeConverter converter)
        {
            base.Localize(converter);
        }
    }
}
