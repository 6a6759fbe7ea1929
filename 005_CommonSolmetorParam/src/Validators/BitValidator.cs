/*
 * Accepts a value only if it converts to Int64 and fits in BitLength unsigned bits. Values that
 * can't be converted count as invalid instead of throwing. Description shows the allowed range and
 * can be replaced by a localized text.
 */
using System;
using System.Globalization;
using Common.SolmetorParam.Localizes;

namespace Common.SolmetorParam.Validators
{
    // 값이 BitLength 비트 안에 들어가는지 검사
    public class BitValidator : IValidator
    {
        public int BitLength { get; }
        public string Description { get; set; }
        public LocalizeTable LocalizeTable { get; } = new LocalizeTable();

        public BitValidator(int bitLength)
        {
            BitLength = bitLength;
            // For BitLength 4 this gives "0 ~ 15".
            Description = $"0 ~ {(1L << bitLength) - 1}";
        }

        public bool Validate(object value)
        {
            try
            {
                var v = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                // With BitLength 4, 15 passes, while 16 and -1 fail.
                return v >= 0 && v < (1L << BitLength);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return false;
            }
        }

        public void Localize(ILocalizeConverter converter)
        {
            // The description is kept when there is no converter or it returns no string.
            if (converter?.Localize(LocalizeTable, nameof(Description)) is string description)
            {
                Description = description;
            }
        }
    }
}
