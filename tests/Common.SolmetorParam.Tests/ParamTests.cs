/*
 * Checks the parameter model. Comm params read and write through an ICommPort addressed by an
 * ICommInfo. A byte-array root hands slices of its bytes to child params through StructEntryInfo
 * offsets, lengths and bit masks, or through a BitCommParam. Converters, enum sets, validators and
 * dependency resolvers shape project and online values. The remaining tests cover hierarchical
 * collections, byte utilities and a JSON round trip of a param tree. FakePort holds a small
 * register block: reads slice it by offset and length, and writes are logged and copied into it.
 */
using Common.SolmetorParam.BitMasks;
using Common.SolmetorParam.Clients;
using Common.SolmetorParam.Collections;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.DependencyResolvers;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.Exceptions;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.StructEntryInfos;
using Common.SolmetorParam.Utilities;
using Common.SolmetorParam.Validators;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Common.SolmetorParam.Tests
{
    public class ParamTests
    {
        // A register block in memory, handed over as the device's ports do: the bytes as stored.
        class FakePort : ICommPort
        {
            /// <summary>
            /// Eight bytes; the status block used below occupies offsets 2 to 5.
            /// </summary>
            public byte[] Memory = new byte[8];
            public List<byte[]> Writes = new List<byte[]>();
            /// <summary>
            /// When set, ReadAsync throws it before returning a task; WriteAsync doesn't check it.
            /// </summary>
            public Exception Fault;
            public IClient Client => null;

            public Task<byte[]> ReadAsync(ICommInfo info, CancellationToken cancellationToken)
            {
                if (Fault != null) throw Fault;
                var at = (FakeInfo)info;
                // For offset 2 and length 4 over {9,9,0x34,0x12,5,4,9,9}, the read returns 34 12
                // 05 04.
                return Task.FromResult(Memory.Skip(at.Offset).Take(at.Length).ToArray());
            }

            public Task<byte[]> WriteAsync(ICommInfo info, object value, CancellationToken cancellationToken)
            {
                // The value becomes bytes in the port's order, least significant first, and is
                // copied at the info's offset; the info's length isn't used here.
                var bytes = value.ValueToByteArray();
                Writes.Add(bytes);
                Buffer.BlockCopy(bytes, 0, Memory, ((FakeInfo)info).Offset, bytes.Length);
                return Task.FromResult(bytes);
            }
        }

        class FakeInfo : ICommInfo
        {
            public int Offset, Length;
        }

        /// <summary>
        /// The raw value holds tenths: 25 reads as 2.5, and 2.5 goes back as 25 after rounding.
        /// </summary>
        class TimesTen : Converters.Converter<ushort, double>
        {
            public override double Convert(IParam param, ushort value, object rawValue) => value / 10.0;
            public override ushort ConvertBack(IParam param, double value, object rawValue) => (ushort)Math.Round(value * 10);
        }

        /// <summary>
        /// Records each change as the resolver sees it, with the raw value.
        /// </summary>
        class Recorder : DependencyResolver<ICommParam>
        {
            public List<string> Calls = new List<string>();
            public override void OnOnlineValueChanged(ICommParam param) => Calls.Add("online " + param.OnlineRawValue);
            public override void OnProjectValueChanged(ICommParam param) => Calls.Add("project " + param.ProjectRawValue);
        }

        /// <summary>
        /// A 4-byte root at port offset 2 with three children. Value is bytes 0 and 1 as a short.
        /// Flag is byte 2 through MultiBitMask(1, 2), which covers bits 1 and 2. Bit is the
        /// BitCommParam; the traces below show it reads bit 2 of byte 3.
        /// </summary>
        static (ByteArrayCommParam status, ShortCommParam value, ByteCommParam flag, BitCommParam bit, FakePort port) StatusBlock()
        {
            var port = new FakePort();
            var status = new ByteArrayCommParam("Status", new byte[4]) { CommPort = port, CommInfo = new FakeInfo { Offset = 2, Length = 4 } };
            var value = new ShortCommParam("Value", 0) { StructEntryInfo = new StructEntryInfo(0, 2, null) };
            var flag = new ByteCommParam("Flag", 0) { StructEntryInfo = new StructEntryInfo(2, 1, new MultiBitMask(1, 2)) };
            var bit = new BitCommParam("Bit", 0, 3, 2);
            status.Children.Add(value);
            status.Children.Add(flag);
            status.Children.Add(bit);
            return (status, value, flag, bit, port);
        }

        [Fact]
        public async Task ReadingARootSplitsItsBytesIntoStructEntriesAndBits()
        {
            var (status, value, flag, bit, port) = StatusBlock();
            // The block reads 34 12 05 04. Value is 0x1234 from little-endian bytes. Flag is 0b101
            // shifted right past bit 0 and masked to two bits, giving 2. Bit reads 0b100 at bit 2,
            // giving 1.
            port.Memory = new byte[] { 9, 9, 0x34, 0x12, 0b0000_0101, 0b0000_0100, 9, 9 };
            var seen = new List<ICommParam>();
            bit.OnlineValueChanged += (s, e) => seen.Add(e.Param);

            // Reading one child fetches the whole root from the port and updates every child. Only
            // the bit's own OnlineValueChanged handler is subscribed, and it fires once.
            await bit.ReadOnlineValueAsync(CancellationToken.None);

            Assert.Equal(new byte[] { 0x34, 0x12, 5, 4 }, status.OnlineRawValue);
            Assert.Equal((short)0x1234, value.OnlineRawValue);
            Assert.Equal((byte)2, flag.OnlineRawValue);
            Assert.Equal((byte)1, bit.OnlineRawValue);
            Assert.True(status.IsOnline && value.IsOnline && bit.IsOnline);
            Assert.Same(bit, seen.Single());
            // The child finds the root that owns the port and address by walking up its parents.
            Assert.Same(status, bit.GetRootCommParam());
        }

        [Fact]
        public async Task AChildWritesItsRootsBytesAndReadsThemBack()
        {
            var (status, value, flag, bit, port) = StatusBlock();
            value.ProjectRawValue = 0x0102;
            flag.ProjectRawValue = 3;
            bit.ProjectRawValue = 1;
            // Each child writes into the root's project bytes. 0x0102 goes in as 02 01. 3 fills
            // bits 1 and 2 of byte 2, giving 0b0110. 1 sets bit 2 of byte 3, giving 0b0100.
            Assert.Equal(new byte[] { 0x02, 0x01, 0b0110, 0b0100 }, status.ProjectRawValue);

            // Setting the root re-derives every child. Bits 1 and 2 of 0b1111_1001 are clear, so
            // the flag reads 0 although other bits are set.
            status.ProjectRawValue = new byte[] { 0, 0, 0b1111_1001, 0 };
            Assert.Equal((byte)0, flag.ProjectRawValue);
            Assert.Equal((byte)0, bit.ProjectRawValue);
            Assert.Equal((short)0, value.ProjectRawValue);

            await bit.WriteOnlineValueAsync((byte)1, CancellationToken.None);
            // The port receives the root's full four project bytes with the bit set in byte 3. The
            // bit is then read back online as 1.
            Assert.Equal(new byte[] { 0, 0, 0b1111_1001, 0b0100 }, port.Writes.Single());
            Assert.Equal((byte)1, bit.OnlineRawValue);

            // Without read-after-write the port's memory changes but the online values do not, so
            // the bit still reads 1.
            await status.WriteOnlineValueAsync(status.ProjectRawValue, CancellationToken.None, readAfterWrite: false);
            Assert.Equal(new byte[] { 0, 0, 0b1111_1001, 0 }, port.Memory.Skip(2).Take(4));
            Assert.Equal((byte)1, bit.OnlineRawValue);
        }

        [Fact]
        public async Task CommErrorsCarryTheirParameterCode()
        {
            var param = new UShortCommParam("Lock", 0);
            var ex = await Assert.ThrowsAsync<SolmetorParamException>(() => param.ReadOnlineValueAsync(CancellationToken.None));
            Assert.Equal(ParameterCode.NoCommPort, ex.ErrorCode);

            param.CommPort = new FakePort { Fault = new TimeoutException() };
            ex = await Assert.ThrowsAsync<SolmetorParamException>(() => param.WriteOnlineValueAsync((ushort)1, CancellationToken.None));
            // CommInfo is checked before the port is used, so the faulting port isn't reached and
            // the error is NoCommInfo.
            Assert.Equal(ParameterCode.NoCommInfo, ex.ErrorCode);

            param.CommInfo = new FakeInfo { Length = 2 };
            ex = await Assert.ThrowsAsync<SolmetorParamException>(() => param.ReadOnlineValueAsync(CancellationToken.None));
            // The port's TimeoutException is wrapped as GetOnlineValueFailed and the param is
            // marked offline.
            Assert.Equal(ParameterCode.GetOnlineValueFailed, ex.ErrorCode);
            Assert.IsType<TimeoutException>(ex.InnerException);
            Assert.False(param.IsOnline);

            var block = new ByteArrayCommParam("Block", new byte[3]);
            // A 2-byte array for a 3-byte param is refused with a length mismatch.
            ex = Assert.Throws<SolmetorParamException>(() => block.ProjectRawValue = new byte[2]);
            Assert.Equal(ParameterCode.ByteArrayLengthMismatch, ex.ErrorCode);
        }

        [Fact]
        public void ProjectValueGoesThroughConverterAndEnumSet()
        {
            // Enum entries are keyed by raw value.
            var enumSet = new EnumSet<ushort> { { 25, "Warm" }, { 30, "Hot" } };
            var resolver = new Recorder();
            var param = new UShortCommParam("Temp", 0) { Converter = new TimesTen(), EnumSet = enumSet, ValueUnit = "°C" };
            param.DependencyResolvers.Add(resolver);
            var changed = new List<string>();
            param.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // 2.5 goes through ConvertBack to raw 25, which the enum set names "Warm". Only the
            // project resolver call is logged. With no online value set, the online enum entry
            // stays null, while the online unit still comes from ValueUnit.
            param.ProjectValue = 2.5;

            Assert.Equal((ushort)25, param.ProjectRawValue);
            Assert.Equal(2.5, param.ProjectValue);
            Assert.Equal("Warm", param.ProjectEnumValue);
            Assert.Null(param.OnlineEnumEntry);
            Assert.Equal("°C", param.OnlineValueUnit);
            Assert.Contains(nameof(ICommParam.ProjectValue), changed);
            Assert.Equal(new[] { "project 25" }, resolver.Calls);

            // Setting the online raw value to 30 names it "Hot" and notifies the resolver's online
            // side.
            param.InternelSetOnlineRawValue((ushort)30);
            Assert.Equal("Hot", param.OnlineEnumValue);
            Assert.Equal("online 30", resolver.Calls.Last());

            var spec = new SpecParam<ushort>("Set", 30) { Converter = new TimesTen(), EnumSet = enumSet };
            ISpecParam seen = null;
            spec.ValueChanged += (s, e) => seen = e.Param;
            // The text "2.5" is parsed as the converted type, double, then converted back to raw
            // 25, and ValueChanged reports the spec param.
            spec.Value = "2.5";
            Assert.Equal((ushort)25, spec.RawValue);
            Assert.Equal("Warm", spec.EnumEntry.Value);
            Assert.Equal(typeof(double), spec.ConvertedType);
            Assert.Same(spec, seen);
        }

        [Fact]
        public void ValidatorRefusesOutOfRangeValues()
        {
            var param = new ShortCommParam("Offset", 0) { Validator = new ShortRangeValidator(-1000, 1000, "-100.0 ~ 100.0") };
            // -1000 lies on the lower bound and is accepted. 1001 is refused with InvalidValue,
            // and the value stays as it was.
            param.ProjectRawValue = -1000;

            var ex = Assert.Throws<SolmetorParamException>(() => param.ProjectRawValue = 1001);
            Assert.Equal(ParameterCode.InvalidValue, ex.ErrorCode);
            Assert.Equal((short)-1000, param.ProjectRawValue);

            var spec = new IntSpecParam("Interval", 100) { Validator = new IntRangeValidator(10, 1000) };
            // 5 is below 10, so it is refused and the spec keeps 100.
            Assert.Throws<SolmetorParamException>(() => spec.RawValue = 5);
            Assert.Equal(100, spec.RawValue);
            // With BitValidator(3), 8 fails and 7 passes.
            Assert.False(new BitValidator(3).Validate(8));
            Assert.True(new BitValidator(3).Validate(7));
        }

        [Fact]
        public void CollectionsSetAndClearParents()
        {
            var category = new CategoryParam("Settings");
            var child = new IntSpecParam("Count", 1);
            category.Children.Add(child);
            Assert.Same(category, child.Parent);
            // Find takes a path that starts with the category's own name.
            Assert.Same(child, category.Find("Settings/Count"));
            category.Children.Clear();
            Assert.Null(child.Parent);

            var slot = new Slot("NA");
            slot.Add(child);
            Assert.Same(child, slot.Owners.Single().Key);
            // Taken is static, so an item held by one Slot is refused by every other Slot, and Add
            // throws.
            Assert.Throws<InvalidOperationException>(() => new Slot("other").Add(child));
            slot.Remove(child);
            Assert.Empty(slot.Owners);
        }

        /// <summary>
        /// Keeps, per item, the owner that added it and a shared set of items already taken.
        /// CheckParent, SetParent and ResetParent keep both in step as items come and go.
        /// </summary>
        class Slot : HierarchicalObservableCollection<string, IParam>
        {
            public Dictionary<IParam, string> Owners = new Dictionary<IParam, string>();
            public static HashSet<IParam> Taken = new HashSet<IParam>();
            public Slot(string owner) : base(owner) { }
            protected override bool CheckParent(IParam item) => !Taken.Contains(item);
            protected override void SetParent(IParam item) { Owners[item] = Owner; Taken.Add(item); }
            protected override void ResetParent(IParam item) { Owners.Remove(item); Taken.Remove(item); }
        }

        [Fact]
        public void ParamUtilityKeepsThePortsByteOrder()
        {
            Assert.Equal(new byte[] { 0x34, 0x12 }, ParamUtility.ValueToByteArray((ushort)0x1234));
            // Only the bytes the type needs are read: FE FF is -2 and the third byte is ignored.
            Assert.Equal((short)-2, ParamUtility.ByteArrayToValue(new byte[] { 0xFE, 0xFF, 0x00 }, typeof(short)));
            Assert.Equal("0A FF 01", ParamUtility.ByteArrayToHexString(new byte[] { 10, 255, 1 }));
            // Hex text is uppercase pairs separated by spaces; parsing also accepts a 0x prefix
            // and no spaces.
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x01 }, ParamUtility.HexStringToByteArray("0x0AFF01"));
            // Bytes are swapped in pairs; an odd last byte stays where it is.
            Assert.Equal(new byte[] { 2, 1, 4, 3, 5 }, ParamUtility.ByteSwap(new byte[] { 1, 2, 3, 4, 5 }));
            // Resize pads with zeros.
            Assert.Equal(new byte[] { 1, 2, 0 }, new byte[] { 1, 2 }.Resize(3));
            // Lengths are given in bits and rounded up: 9 bits need 2 bytes, and 17 bits need 2
            // 16-bit words.
            Assert.Equal(2, ParamUtility.GetByteLength(9));
            Assert.Equal(2, ParamUtility.GetWordLength(17));
        }

        // The serializer settings of IOGuide2.Core's JsonUtility: bare $type names for this assembly.
        class ShortNameBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// Non-generic types from the param assembly are written with only their simple name
            /// and no assembly; every other type keeps the default names.
            /// </summary>
            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                if (serializedType.Assembly == typeof(Param).Assembly && !serializedType.IsGenericType)
                {
                    assemblyName = null;
                    typeName = serializedType.Name;
                    return;
                }
                base.BindToName(serializedType, out assemblyName, out typeName);
            }

            /// <summary>
            /// A missing assembly name means a simple name from the param assembly. Single throws
            /// if no type, or more than one, has that name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) => assemblyName == null
                ? typeof(Param).Assembly.GetTypes().Single(t => t.Name == typeName)
                : base.BindToType(assemblyName, typeName);
        }

        /// <summary>
        /// Byte arrays are written as hex text, for example {0, 0x10} as "00 10".
        /// </summary>
        class HexConverter : JsonConverter<byte[]>
        {
            public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
                => ParamUtility.HexStringToByteArray(reader.Value.ToString());
            public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
                => writer.WriteValue(ParamUtility.ByteArrayToHexString(value));
        }

        /// <summary>
        /// $type on objects lets the IParam children come back as their concrete types. Reference
        /// handling adds $id and $ref for objects met twice. Nulls are left out and enums are
        /// written by name.
        /// </summary>
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            NullValueHandling = NullValueHandling.Ignore,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            Converters = { new StringEnumConverter(), new HexConverter() },
            SerializationBinder = new ShortNameBinder(),
        };

        [Fact]
        public void ParamTreeRoundTripsThroughJsonWithTypesAndChildren()
        {
            var tree = new CategoryParam("Block", "Icon");
            var block = new ByteArrayCommParam("Params", new byte[] { 0, 0x10 }) { IsEditable = true };
            var mode = new ByteCommParam("Mode", 1)
            {
                StructEntryInfo = new StructEntryInfo(1, 1, new SingleBitMask(4)),
                EnumSet = new EnumSet<byte> { { 0, "Off" }, { 1, "On" } },
                Representation = Enumerations.Representation.ComboBox,
            };
            block.Children.Add(mode);
            tree.Children.Add(block);
            tree.Children.Add(new IntSpecParam("Interval", 250) { Validator = new IntRangeValidator(10, 1000, "10 ~ 1000ms") });
            tree.LocalizeTable.Add(nameof(IParam.Name), "Model.Block.Name");

            var json = JsonConvert.SerializeObject(tree, Settings);
            // The replace gives compact output the same spacing as indented output, so the check
            // holds either way.
            Assert.Contains("\"$type\": \"ByteArrayCommParam\"", json.Replace("\":\"", "\": \""));
            var copy = (CategoryParam)JsonConvert.DeserializeObject<IParam>(json, Settings);

            Assert.Equal("Icon", copy.Icon);
            Assert.Equal("Model.Block.Name", copy.LocalizeTable["Name"].Key);
            var copyBlock = Assert.IsType<ByteArrayCommParam>(copy.Children[0]);
            // Each copied child's Parent points at the copied container.
            Assert.Same(copy, copyBlock.Parent);
            Assert.True(copyBlock.IsEditable);
            Assert.Equal(new byte[] { 0, 0x10 }, copyBlock.DefaultValue);
            var copyMode = Assert.IsType<ByteCommParam>(copyBlock.Children.Single());
            Assert.Same(copyBlock, copyMode.Parent);
            Assert.Equal(4, Assert.IsType<SingleBitMask>(copyMode.StructEntryInfo.BitMask).Bit);
            // Mode's value 1 still names "On" after the round trip.
            Assert.Equal("On", copyMode.ProjectEnumValue);
            // After loading, the online and project enum sets are the same instance.
            Assert.Same(copyMode.OnlineEnumSet, copyMode.ProjectEnumSet);
            var interval = Assert.IsType<IntSpecParam>(copy.Children[1]);
            Assert.Equal(250, interval.RawValue);
            // The validator comes back with its range, so 5 still fails.
            Assert.False(interval.Validator.Validate(5));
        }
    }
}
