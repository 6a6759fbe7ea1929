/*
 * Turns response bytes into display text for a multi-binding that supplies four values in order:
 * the byte array, a DisplayMode, a ushort start offset, and a bool word-swap flag. The offset
 * first drops that many leading bytes, then the optional word swap is applied, and then the bytes
 * are formatted by mode. Word modes format the values from ToUShortArray, and byte modes format
 * each byte on its own; entries are joined by a single space. A mistyped value, an offset at or
 * past the end of the data, an unlisted mode or any exception all produce "-". ConvertBack throws,
 * so this converter only suits one-way bindings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Utilities;
using Common.Controls.ValueConverters;

namespace ModbusProtocolMessenger.ValueConverters
{
    /// <summary>
    /// Passing itself as T makes XAML reuse one shared instance of this converter.
    /// </summary>
    public class ResponseDisplayModeConverter : MultiValueConverterMarkupExtension<ResponseDisplayModeConverter>
    {
        /// <summary>
        /// Shown whenever nothing can be displayed, so the view never shows a blank or an error.
        /// </summary>
        public const string Empty = "-";
        public const string Separator = " ";

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values[0] is byte[] responseData)
                {
                    if (values[1] is DisplayMode displayMode)
                    {
                        if (values[2] is ushort trimLength)
                        {
                            if (values[3] is bool swapWord)
                            {
                                // The offset counts bytes, not words: with 6 bytes and an offset
                                // of 2, bytes 2 to 5 are kept; with an offset of 6 or more, "-" is
                                // returned; an offset of 0 leaves the data as it is.
                                if (trimLength > 0)
                                {
                                    if (trimLength >= responseData.Length)
                                    {
                                        return Empty;
                                    }
                                    else
                                    {
                                        responseData = responseData.Skip(trimLength).ToArray();
                                    }
                                }

                                // The swap runs after the skip, so it acts only on the bytes that
                                // remain.
                                if (swapWord)
                                {
                                    responseData = responseData.SwapWord();
                                }

                                switch (displayMode)
                                {
                                    case DisplayMode.Ascii:
                                        // Under ASCII decoding, bytes above 0x7F come out as '?'.
                                        return Encoding.ASCII.GetString(responseData);
                                    case DisplayMode.WordHex:
                                        return DisplayWordHex(responseData);
                                    case DisplayMode.WordSigned:
                                        return DisplayWordSigned(responseData);
                                    case DisplayMode.WordUnsigned:
                                        return DisplayWordUnsigned(responseData);
                                    case DisplayMode.ByteHex:
                                        return DisplayByteHex(responseData);
                                    case DisplayMode.ByteBit:
                                        return DisplayByteBit(responseData);
                                    case DisplayMode.ByteDec:
                                        return DisplayByteDec(responseData);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            
            // Reached whenever a value has the wrong type or the display mode is not one of the
            // cases above.
            return Empty;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string DisplayWordHex(byte[] source)
        {
            var words = source.ToUShortArray();
            var list = new List<string>();
            foreach (var word in words)
            {
                // Four upper-case hex digits with leading zeros, so 10 is shown as 000A.
                list.Add(string.Format("{0:X4}", word));
            }
            return string.Join(Separator, list);
        }

        private string DisplayWordUnsigned(byte[] source)
        {
            var words = source.ToUShortArray();
            var list = new List<string>();
            foreach (var word in words)
            {
                // Shows each word as an unsigned number from 0 to 65535.
                list.Add(string.Format("{0}", word));
            }
            return string.Join(Separator, list);
        }

        private string DisplayWordSigned(byte[] source)
        {
            var words = source.ToUShortArray();
            var list = new List<string>();
            foreach (var word in words)
            {
                // The cast reinterprets the same 16 bits as a signed value, so 0xFFFF is shown as
                // -1 and 0x8000 as -32768.
                list.Add(string.Format("{0}", (short)word));
            }
            return string.Join(Separator, list);
        }

        private string DisplayByteHex(byte[] source)
        {
            var list = new List<string>();
            foreach (var b in source)
            {
                // Two upper-case hex digits with leading zeros, so 10 is shown as 0A.
                list.Add(string.Format("{0:X2}", b));
            }
            return string.Join(Separator, list);
        }

        private string DisplayByteBit(byte[] source)
        {
            var list = new List<string>();
            foreach (var b in source)
            {
                // The binary string is padded to eight digits with the most significant bit first,
                // so 5 is shown as 00000101.
                list.Add(System.Convert.ToString(b, 2).PadLeft(8, '0'));
            }
            return string.Join(Separator, list);
        }

        private string DisplayByteDec(byte[] source)
        {
            var list = new List<string>();
            foreach (var b in source)
            {
                // Shows each byte as a decimal number from 0 to 255.
                list.Add(string.Format("{0}", b));
            }
            return string.Join(Separator, list);
        }
    }
}
