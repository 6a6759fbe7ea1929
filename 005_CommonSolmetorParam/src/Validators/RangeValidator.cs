/*
 * Checks that a value, after coercion to T with the invariant culture, lies between Min and Max
 * inclusive. A value that can't be converted is reported as invalid instead of throwing. The int,
 * short and ushort subclasses only fix T and make the description optional.
 */
using System;
using System.Globalization;
using Common.SolmetorParam.Localizes;

namespace Common.SolmetorParam.Validators
{
    public class RangeValidator<T> : IValidator where T : IComparable<T>
    {
        public T Min { get; }
        public T Max { get; }
        public string Description { get; set; }
        public LocalizeTable LocalizeTable { get; } = new LocalizeTable();

        public RangeValidator(T min, T max, string description)
        {
            Min = min;
            Max = max;
            // A null description falls back to the range text, for example "0 ~ 100".
            Description = description ?? $"{min} ~ {max}";
        }

        public bool Validate(object value)
        {
            T v;
            try
            {
                // Text that is not a valid T, such as "1.5" for int, raises FormatException and
                // counts as invalid.
                v = (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return false;
            }
            // Both ends are inclusive: with Min 0 and Max 10, 10 passes and 11 fails.
            return v.CompareTo(Min) >= 0 && v.CompareTo(Max) <= 0;
        }

        public void Localize(ILocalizeConverter converter)
        {
            // The existing description is kept when no localized text comes back.
            if (converter?.Localize(LocalizeTable, nameof(Description)) is string description)
            {
                Description = description;
            }
        }
    }

    public class IntRangeValidator : RangeValidator<int>
    {
        public IntRangeValidator(int min, int max, string description = null) : base(min, max, description) { }
    }

    public class ShortRangeValidator : RangeValidator<short>
    {
        public ShortRangeValidator(short min, short max, string description = null) : base(min, max, description) { }
    }

    public class UShortRangeValidator : RangeValidator<ushort>
    {
        public UShortRangeValidator(ushort min, ushort max, string description = null) : base(min, max, description) { }
    }
}
