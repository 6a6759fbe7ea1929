/*
 * Device parameters that hold two copies of a value of type T. The project value is edited locally
 * and validated. The online value is read from and written to a device through CommPort with
 * CommInfo. A parameter with a StructEntryInfo is a field inside its parent's bytes: its reads,
 * writes and project edits go up through IStructHost to the parent, which rebuilds its whole
 * value. Each SetRaw on the parent cuts the new bytes back into every such child. Each stored
 * value raises property notifications, the matching value event and the dependency resolvers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common.SolmetorParam.BitMasks;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.EventArgs;
using Common.SolmetorParam.Exceptions;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.StructEntryInfos;
using Common.SolmetorParam.Utilities;
using Newtonsoft.Json;

namespace Common.SolmetorParam
{
    /// <summary>
    /// Lets a struct-entry child reach its parent's whole value as bytes without knowing the
    /// parent's T; CommParam implements it explicitly.
    /// </summary>
    internal interface IStructHost
    {
        byte[] GetRawBytes(bool online);
        void SetRawBytes(byte[] bytes, bool online);
        void UpdateProjectBytes(byte[] bytes);
        Task WriteBytesAsync(byte[] bytes, CancellationToken cancelToken, bool readAfterWrite);
    }

    // 장치의 값(Online)과 프로젝트의 값(Project)을 함께 가진 파라미터.
    // StructEntryInfo가 있는 자식은 부모 바이트 안의 일부이다.
    public abstract class CommParam<T> : Param, ICommParam, IStructHost
    {
        /// <summary>
        /// Both raw values start at the default and are replaced only through SetRaw.
        /// </summary>
        private T _projectRawValue;
        private T _onlineRawValue;
        private bool _isOnline;
        private IEnumSet _onlineEnumSet;
        private IEnumSet _projectEnumSet;
        private IConverter _onlineValueConverter;
        private IConverter _projectValueConverter;
        private string _onlineValueUnit;
        private string _projectValueUnit;
        private ICommPort _commPort;
        private ICommInfo _commInfo;

        public event CommParamValueChangedEvent OnlineValueChanged;
        public event CommParamValueChangedEvent ProjectValueChanged;

        // A device parameter is editable unless its owner marks it read-only.
        protected CommParam(string name, T defaultValue) : base(name)
        {
            IsEditable = true;
            DefaultValue = defaultValue;
            _projectRawValue = defaultValue;
            _onlineRawValue = defaultValue;
        }

        public Type RawType => typeof(T);
        /// <summary>
        /// Byte arrays take the default array's length, e.g. 8 for an 8-byte default. Other types
        /// take the marshalled size: 1 for byte, 2 for short or ushort.
        /// </summary>
        public override int Length => DefaultValue is byte[] bytes ? bytes.Length : Marshal.SizeOf(typeof(T));

        public T DefaultValue { get; }
        object ICommParam.DefaultValue => DefaultValue;

        public T ProjectRawValue
        {
            get => _projectRawValue;
            set
            {
                // Checks run before anything is stored, so a rejected value leaves this field and
                // any struct parent unchanged.
                CheckLength(value);
                if (Validator != null && !Validator.Validate(value))
                {
                    throw new SolmetorParamException(ParameterCode.InvalidValue, Name, value, Validator.Description);
                }
                UpdateProject(value);
            }
        }

        /// <summary>
        /// The untyped setter accepts a T, a byte array to decode, or anything Convert.ChangeType
        /// can turn into T.
        /// </summary>
        object ICommParam.ProjectRawValue { get => ProjectRawValue; set => ProjectRawValue = ChangeType(value); }

        [JsonIgnore]
        public T OnlineRawValue => _onlineRawValue;
        object ICommParam.OnlineRawValue => OnlineRawValue;

        /// <summary>
        /// Computed on each read, so a change of converter or raw value relies on RaiseOnline to
        /// refresh bindings.
        /// </summary>
        public object OnlineValue => OnlineValueConverter != null ? OnlineValueConverter.Convert(this, OnlineRawValue) : OnlineRawValue;

        public object ProjectValue
        {
            get => ProjectValueConverter != null ? ProjectValueConverter.Convert(this, ProjectRawValue) : ProjectRawValue;
            // ConvertBack runs first, then ChangeType, then the full ProjectRawValue setter with
            // its length and validator checks.
            set => ProjectRawValue = ChangeType(ProjectValueConverter != null ? ProjectValueConverter.ConvertBack(this, value) : value);
        }

        /// <summary>
        /// Null when no enum set is assigned.
        /// </summary>
        public IEnumEntry OnlineEnumEntry => OnlineEnumSet?[OnlineRawValue];
        public IEnumEntry ProjectEnumEntry => ProjectEnumSet?[ProjectRawValue];
        public string OnlineEnumValue => OnlineEnumEntry?.Value;
        public string ProjectEnumValue => ProjectEnumEntry?.Value;

        /// <summary>
        /// Write-only shortcut that gives both sides the same instance, raising notifications for
        /// each.
        /// </summary>
        public IEnumSet EnumSet
        {
            set
            {
                OnlineEnumSet = value;
                ProjectEnumSet = value;
            }
        }

        public IEnumSet OnlineEnumSet
        {
            get => _onlineEnumSet;
            set
            {
                Set(ref _onlineEnumSet, value);
                RaiseOnline();
            }
        }

        public IEnumSet ProjectEnumSet
        {
            get => _projectEnumSet;
            set
            {
                Set(ref _projectEnumSet, value);
                RaiseProject();
            }
        }

        public IConverter Converter
        {
            set
            {
                OnlineValueConverter = value;
                ProjectValueConverter = value;
            }
        }

        public IConverter OnlineValueConverter
        {
            get => _onlineValueConverter;
            set
            {
                Set(ref _onlineValueConverter, value);
                RaiseOnline();
            }
        }

        public IConverter ProjectValueConverter
        {
            get => _projectValueConverter;
            set
            {
                Set(ref _projectValueConverter, value);
                RaiseProject();
            }
        }

        public string ValueUnit
        {
            set
            {
                OnlineValueUnit = value;
                ProjectValueUnit = value;
            }
        }

        public string OnlineValueUnit { get => _onlineValueUnit; set => Set(ref _onlineValueUnit, value); }
        public string ProjectValueUnit { get => _projectValueUnit; set => Set(ref _projectValueUnit, value); }

        public bool IsOnline
        {
            get => _isOnline;
            set
            {
                _isOnline = value;
                // Pushes the flag down to every ICommParam child; their own setters carry it
                // further down before each level notifies.
                foreach (var child in Children.OfType<ICommParam>())
                {
                    child.IsOnline = value;
                }
                RaiseIsOnlineChanged();
            }
        }

        public ICommPort CommPort { get => _commPort; set => Set(ref _commPort, value); }
        public ICommInfo CommInfo { get => _commInfo; set => Set(ref _commInfo, value); }

        public async Task ReadOnlineValueAsync(CancellationToken cancelToken)
        {
            // A field inside a struct is read by reading the whole parent. The parent's SetRaw
            // then gives this field, and each sibling with a StructEntryInfo, its new slice.
            if (IsStructEntry && Parent is ICommParam parent)
            {
                await parent.ReadOnlineValueAsync(cancelToken);
                return;
            }
            CheckComm();
            byte[] bytes;
            try
            {
                // Cancellation passes through unwrapped. Any other failure becomes
                // GetOnlineValueFailed, with the original kept as the inner exception.
                bytes = await CommPort.ReadAsync(CommInfo, cancelToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                throw new SolmetorParamException(ex, ParameterCode.GetOnlineValueFailed, Name);
            }
            SetRawBytes(bytes, true);
        }

        public async Task WriteOnlineValueAsync(object value, CancellationToken cancelToken, bool readAfterWrite = true)
        {
            // Conversion and the length check come before any I/O, so bad input throws without
            // touching the device.
            var raw = ChangeType(value);
            CheckLength(raw);
            if (IsStructEntry && Parent is IStructHost host)
            {
                // The other fields of the written struct come from the parent's project value, not
                // its online value. The parent then writes as a whole and reads back if asked.
                await host.WriteBytesAsync(Insert(host.GetRawBytes(false), raw), cancelToken, readAfterWrite);
                return;
            }
            CheckComm();
            try
            {
                await CommPort.WriteAsync(CommInfo, raw, cancelToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                throw new SolmetorParamException(ex, ParameterCode.SetOnlineValueFailed, Name);
            }
            // The online value is never set from the written value. Without the read-back it stays
            // at the last value read.
            if (readAfterWrite)
            {
                await ReadOnlineValueAsync(cancelToken);
            }
        }

        public void InternelSetOnlineRawValue(object value)
        {
            // Takes the same path as a device read, so children are refreshed, IsOnline becomes
            // true and all online events fire.
            SetRawBytes(ParamUtility.ValueToByteArray(value), true);
        }

        public void RaiseIsOnlineChanged()
        {
            RaisePropertyChanged(nameof(IsOnline));
            RaiseOnline();
        }

        public void RaiseOnlineValueChanged()
        {
            RaiseOnline();
            OnlineValueChanged?.Invoke(this, new CommParamValueChangedEventArgs(this));
            // ToArray takes a snapshot, so a resolver may add or remove resolvers during its
            // callback without breaking the loop.
            foreach (var resolver in DependencyResolvers.ToArray())
            {
                resolver.OnOnlineValueChanged(this);
            }
        }

        public void RaiseProjectValueChanged()
        {
            RaiseProject();
            ProjectValueChanged?.Invoke(this, new CommParamValueChangedEventArgs(this));
            foreach (var resolver in DependencyResolvers.ToArray())
            {
                resolver.OnProjectValueChanged(this);
            }
        }

        public override void Localize(ILocalizeConverter converter)
        {
            base.Localize(converter);
            OnlineEnumSet?.Localize(converter);
            // The project set is skipped when it is the same instance as the online one, so a
            // shared set is localized once.
            if (ProjectEnumSet != OnlineEnumSet) ProjectEnumSet?.Localize(converter);
            (OnlineValueConverter as ILocalizable)?.Localize(converter);
            if (ProjectValueConverter != OnlineValueConverter) (ProjectValueConverter as ILocalizable)?.Localize(converter);
        }

        byte[] IStructHost.GetRawBytes(bool online) => ParamUtility.ValueToByteArray(online ? _onlineRawValue : _projectRawValue);

        void IStructHost.SetRawBytes(byte[] bytes, bool online) => SetRawBytes(bytes, online);

        Task IStructHost.WriteBytesAsync(byte[] bytes, CancellationToken cancelToken, bool readAfterWrite)
        {
            // The bytes become a T and go through this parameter's own WriteOnlineValueAsync. A
            // nested struct entry therefore forwards further up, until a parameter without
            // StructEntryInfo does the port write.
            return WriteOnlineValueAsync(ToRaw(bytes), cancelToken, readAfterWrite);
        }

        /// <summary>
        /// Called by a child. The parent stores the rebuilt bytes through UpdateProject, which
        /// recurses upward in the same way.
        /// </summary>
        void IStructHost.UpdateProjectBytes(byte[] bytes) => UpdateProject(ToRaw(bytes));

        // 구조체 자식의 값은 루트의 바이트를 고쳐서 바꾼다
        private void UpdateProject(T value)
        {
            // The child does not store its own project value here. It receives that value when the
            // root's SetRaw cuts the new bytes back down.
            if (IsStructEntry && Parent is IStructHost host)
            {
                host.UpdateProjectBytes(Insert(host.GetRawBytes(false), value));
            }
            else
            {
                SetRaw(value, false);
            }
        }

        private void SetRawBytes(byte[] bytes, bool online)
        {
            SetRaw(ToRaw(bytes), online);
        }

        private T ToRaw(byte[] bytes)
        {
            // Only byte-array parameters bring input to Length, e.g. a 6-byte reply for an 8-byte
            // parameter. Other types hand the bytes to ByteArrayToValue as they are.
            if (DefaultValue is byte[] && bytes.Length != Length)
            {
                bytes = ParamUtility.Resize(bytes, Length);
            }
            return (T)ParamUtility.ByteArrayToValue(bytes, RawType);
        }

        // 값을 저장하고 구조체 자식에게 각자의 부분을 나눠준다
        private void SetRaw(T value, bool online)
        {
            if (online)
            {
                _onlineRawValue = value;
                _isOnline = true;
            }
            else
            {
                _projectRawValue = value;
            }

            var bytes = ParamUtility.ValueToByteArray(value);
            // Children are updated before this parameter raises its own events, so handlers on the
            // parent already see the children's new values.
            foreach (var child in Children.OfType<IStructHost>())
            {
                // Only struct-entry children take a slice; other children keep their values.
                if (child is IParam { StructEntryInfo: StructEntryInfo info })
                {
                    child.SetRawBytes(Extract(bytes, info), online);
                }
            }

            if (online)
            {
                // IsOnline is announced because the online branch may have just turned it true.
                RaisePropertyChanged(nameof(IsOnline));
                RaiseOnlineValueChanged();
            }
            else
            {
                RaiseProjectValueChanged();
            }
        }

        private static byte[] Extract(byte[] bytes, StructEntryInfo info)
        {
            // Example: a 4-byte parent with ByteOffset 2 and ByteLength 1 gives a one-byte field
            // holding byte 2. A bit mask, if there is one, then rewrites that field in place.
            var field = ParamUtility.Resize(bytes.Skip(info.ByteOffset).ToArray(), info.ByteLength);
            info.BitMask?.GetValue(ref field, info.ByteLength);
            return field;
        }

        // 부모 바이트 안의 내 자리에 값을 넣은 새 바이트
        private byte[] Insert(byte[] parentBytes, T value)
        {
            var info = StructEntryInfo;
            // Works on a copy, so the array passed in is left as it was.
            var bytes = (byte[])parentBytes.Clone();
            var field = ParamUtility.Resize(bytes.Skip(info.ByteOffset).ToArray(), info.ByteLength);
            var valueBytes = ParamUtility.ValueToByteArray(value);
            // With a mask, the value is merged into the existing field, so the field's other bits
            // are kept. Without one, the value bytes, resized to ByteLength, replace the field.
            if (info.BitMask is IBitMask mask)
            {
                mask.SetValue(ref field, valueBytes);
            }
            else
            {
                field = ParamUtility.Resize(valueBytes, info.ByteLength);
            }
            // The copy stops at the end of the parent: offset 3 with a 2-byte field in a 4-byte
            // parent copies 1 byte.
            Buffer.BlockCopy(field, 0, bytes, info.ByteOffset, Math.Min(field.Length, bytes.Length - info.ByteOffset));
            return bytes;
        }

        private void CheckLength(T value)
        {
            // Only byte arrays are compared with Length; values of other types pass.
            if (value is byte[] bytes && bytes.Length != Length)
            {
                throw new SolmetorParamException(ParameterCode.ByteArrayLengthMismatch, Name, bytes.Length, Length);
            }
        }

        private void CheckComm()
        {
            // The port is checked before the info, so a parameter missing both reports NoCommPort.
            if (CommPort == null) throw new SolmetorParamException(ParameterCode.NoCommPort, Name);
            if (CommInfo == null) throw new SolmetorParamException(ParameterCode.NoCommInfo, Name);
        }

        private void RaiseOnline()
        {
            RaisePropertyChanged(nameof(OnlineRawValue));
            RaisePropertyChanged(nameof(OnlineValue));
            RaisePropertyChanged(nameof(OnlineEnumEntry));
            RaisePropertyChanged(nameof(OnlineEnumValue));
        }

        private void RaiseProject()
        {
            RaisePropertyChanged(nameof(ProjectRawValue));
            RaisePropertyChanged(nameof(ProjectValue));
            RaisePropertyChanged(nameof(ProjectEnumEntry));
            RaisePropertyChanged(nameof(ProjectEnumValue));
        }

        private static T ChangeType(object value)
        {
            switch (value)
            {
                // For T = byte[], an incoming array matches here and is returned as is, never
                // decoded.
                case T t: return t;
                case byte[] bytes: return (T)ParamUtility.ByteArrayToValue(bytes, typeof(T));
                default:
                    try
                    {
                        // The invariant culture fixes how numbers are parsed: "12" becomes 12 for
                        // a short. "300" overflows a byte, and null fails the cast for a numeric
                        // T; both end as InvalidValue.
                        return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                    {
                        throw new SolmetorParamException(ex, ParameterCode.InvalidValue, value);
                    }
            }
        }
    }

    public class ByteCommParam : CommParam<byte>
    {
        public ByteCommParam(string name, byte defaultValue) : base(name, defaultValue) { }
    }

    public class ShortCommParam : CommParam<short>
    {
        public ShortCommParam(string name, short defaultValue) : base(name, defaultValue) { }
    }

    public class UShortCommParam : CommParam<ushort>
    {
        public UShortCommParam(string name, ushort defaultValue) : base(name, defaultValue) { }
    }

    /// <summary>
    /// Its Length follows the default array, so the default decides the size every later value must
    /// have.
    /// </summary>
    public class ByteArrayCommParam : CommParam<byte[]>
    {
        public ByteArrayCommParam(string name, byte[] defaultValue) : base(name, defaultValue) { }
    }

    // 부모 바이트 byteOffset 위치의 한 비트
    public class BitCommParam : ByteCommParam
    {
        /// <summary>
        /// The one-byte StructEntryInfo makes this a struct entry, so its reads, writes and project
        /// edits all go through the parent.
        /// </summary>
        public BitCommParam(string name, byte defaultValue, int byteOffset, int bit) : base(name, defaultValue)
        {
            StructEntryInfo = new StructEntryInfo(byteOffset, 1, new SingleBitMask(bit));
        }
    }
}
