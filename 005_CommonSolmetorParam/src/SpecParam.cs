/*
 * Holds a typed product or setting value that never talks to the device. Writes to RawValue go
 * through the base class's Validator, are stored, and then raise property-change notifications and
 * the ValueChanged event. Value is RawValue passed through an optional Converter; writes to Value
 * are converted back and coerced to T by ChangeType before reaching the same RawValue setter, so
 * every write path is validated the same way. EnumSet maps the raw value to an EnumEntry, and
 * Localize passes the converter on to the enum set and to a converter that is localizable.
 */
using System;
using System.Globalization;
using System.Net;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.EventArgs;
using Common.SolmetorParam.Exceptions;
using Common.SolmetorParam.Localizes;

namespace Common.SolmetorParam
{
    // 제품 데이터와 설정 값: 장치와 통신하지 않는다
    public class SpecParam<T> : Param, ISpecParam<T>
    {
        private T _rawValue;
        private string _valueUnit;
        private IEnumSet _enumSet;
        private IConverter _converter;

        public event ValueChangedEvent ValueChanged;

        public SpecParam(string name, T value) : base(name)
        {
            _rawValue = value;
        }

        public Type RawType => typeof(T);
        public Type ConvertedType => Converter?.TargetType ?? RawType;

        public T RawValue
        {
            get => _rawValue;
            set
            {
                // Validation comes before the store: a rejected value throws, and the old value
                // stays in place with no notification raised.
                if (Validator != null && !Validator.Validate(value))
                {
                    throw new SolmetorParamException(ParameterCode.InvalidValue, Name, value, Validator.Description);
                }
                _rawValue = value;
                // There is no equality check, so assigning the current value again still raises
                // every notification and ValueChanged.
                RaiseValueChanged();
            }
        }

        /// <summary>
        /// The non-generic interface path coerces the object to T first and then goes through the
        /// validating setter.
        /// </summary>
        object ISpecParam.RawValue { get => RawValue; set => RawValue = ChangeType(value); }

        public object Value
        {
            // With no Converter the raw value is returned boxed, and ConvertedType then equals
            // RawType.
            get => Converter != null ? Converter.Convert(this, RawValue) : RawValue;
            // ConvertBack turns the display value into the raw form, and ChangeType then coerces
            // it to T; for example, a string "12" ends up as int 12 for an int parameter.
            set => RawValue = ChangeType(Converter != null ? Converter.ConvertBack(this, value) : value);
        }

        public string ValueUnit { get => _valueUnit; set => Set(ref _valueUnit, value); }

        public IEnumSet EnumSet
        {
            get => _enumSet;
            set
            {
                Set(ref _enumSet, value);
                // EnumEntry is computed from EnumSet, so bindings to it must be refreshed when the
                // set is replaced.
                RaisePropertyChanged(nameof(EnumEntry));
            }
        }

        /// <summary>
        /// This is null when no EnumSet is assigned.
        /// </summary>
        public IEnumEntry EnumEntry => EnumSet?[RawValue];

        public IConverter Converter
        {
            get => _converter;
            set
            {
                Set(ref _converter, value);
                // Value is computed through the converter, so it changes whenever the converter is
                // replaced.
                RaisePropertyChanged(nameof(Value));
            }
        }

        public void RaiseValueChanged()
        {
            RaisePropertyChanged(nameof(RawValue));
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(EnumEntry));
            // The property notifications are raised before the event, so handlers of the event see
            // bindings that are already refreshed.
            ValueChanged?.Invoke(this, new SpecParamChangedEventArgs(this));
        }

        public override void Localize(ILocalizeConverter converter)
        {
            base.Localize(converter);
            EnumSet?.Localize(converter);
            (Converter as ILocalizable)?.Localize(converter);
        }

        private static T ChangeType(object value)
        {
            // A value that is already a T is returned unchanged.
            if (value is T t) return t;
            // For enum types, a string is parsed as a member name, and any other value is treated
            // as the underlying number.
            if (typeof(T).IsEnum) return (T)(value is string s ? Enum.Parse(typeof(T), s) : Enum.ToObject(typeof(T), value));
            // The invariant culture keeps number parsing independent of the user's locale; for
            // example, "1.5" converts to 1.5 for double everywhere.
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class IntSpecParam : SpecParam<int>
    {
        public IntSpecParam(string name, int value) : base(name, value) { }
    }

    public class ByteSpecParam : SpecParam<byte>
    {
        public ByteSpecParam(string name, byte value) : base(name, value) { }
    }

    public class BoolSpecParam : SpecParam<bool>
    {
        public BoolSpecParam(string name, bool value) : base(name, value) { }
    }

    public class StringSpecParam : SpecParam<string>
    {
        public StringSpecParam(string name, string value) : base(name, value) { }
    }

    public class IPAddressSpecParam : SpecParam<IPAddress>
    {
        public IPAddressSpecParam(string name, IPAddress value) : base(name, value) { }
    }
}
