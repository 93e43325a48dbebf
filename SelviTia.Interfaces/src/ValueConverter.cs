/*
 * Converts one signal's values between the raw bytes the module stores and numbers or text. Each
 * element takes size_ bytes chosen by the data type, most significant byte first. Integer types
 * hold raw steps read as raw * Gain * 10^Exp + Offset, and the REAL types hold IEEE bits with the
 * same scaling around them. ConvertString chooses by ConverterType: enum names go through their
 * integer keys, ASCII is zero-padded on write and read up to the first zero, and numbers are
 * checked against Min and Max before encoding. RIL uses the byte-to-text direction for reads and
 * the text-to-byte one for writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SelviTia.Interfaces;

namespace RaptorInterfaceLibrary
{
    /// <summary>
    /// The library's <see cref="IValueConverter"/> for one signal: raw values are elements of the size
    /// of the signal's data type, big-endian, read and written as its <see cref="ConverterType"/> says.
    /// </summary>
    public class ValueConverter : IValueConverter
    {
        private readonly ISignalInfo info_;
        /// <summary>
        /// Bytes per element: 2, 3, 4 or 8 by data type, and 1 for any other type, SINT1 included.
        /// </summary>
        private readonly int size_;

        /// <summary>
        /// Create a converter for the values of the given signal.
        /// </summary>
        public ValueConverter(ISignalInfo info)
        {
            this.info_ = info;
            switch (info.DataType)
            {
                case E_DATA_TYPE.UINT2:
                case E_DATA_TYPE.SINT2:
                    size_ = 2;
                    break;
                case E_DATA_TYPE.UINT3:
                case E_DATA_TYPE.SINT3:
                    size_ = 3;
                    break;
                case E_DATA_TYPE.UINT4:
                case E_DATA_TYPE.SINT4:
                case E_DATA_TYPE.REAL4:
                    size_ = 4;
                    break;
                case E_DATA_TYPE.REAL8:
                    size_ = 8;
                    break;
                default:
                    size_ = 1;
                    break;
            }
        }

        private double Scale
        {
            // Gain 0.5 with Exp -1 gives 0.05 per raw step.
            get { return info_.Gain * Math.Pow(10, info_.Exp); }
        }

        /// <inheritdoc/>
        public byte[] Convert(double[] value)
        {
            byte[] raw = new byte[value.Length * size_];
            for (int i = 0; i < value.Length; i++)
            {
                // With Gain 0.5, Exp -1 and Offset 10, the value 12.5 becomes (12.5 - 10) / 0.05 =
                // 50; whole-number types round to the nearest integer, ties to even by
                // Math.Round's default.
                double number = (value[i] - info_.Offset) / Scale;
                long bits = info_.DataType == E_DATA_TYPE.REAL4 ? BitConverter.SingleToInt32Bits((float)number)
                    : info_.DataType == E_DATA_TYPE.REAL8 ? BitConverter.DoubleToInt64Bits(number)
                    : (long)Math.Round(number);
                // Only the low size_ bytes are kept, high byte first: 50 in a two-byte element is
                // 00 32, and -2 is FF FE.
                for (int b = 0; b < size_; b++)
                    raw[i * size_ + b] = (byte)(bits >> (8 * (size_ - 1 - b)));
            }
            return raw;
        }

        /// <inheritdoc/>
        public double[] Convert(byte[] rawValue)
        {
            // Trailing bytes that do not fill an element are ignored; five bytes of a two-byte
            // type give two values.
            double[] value = new double[rawValue.Length / size_];
            for (int i = 0; i < value.Length; i++)
            {
                long bits = 0;
                for (int b = 0; b < size_; b++)
                    bits = bits << 8 | rawValue[i * size_ + b];
                double number;
                switch (info_.DataType)
                {
                    case E_DATA_TYPE.SINT1:
                    case E_DATA_TYPE.SINT2:
                    case E_DATA_TYPE.SINT3:
                    case E_DATA_TYPE.SINT4:
                        // Sign-extends by moving the element's top bit up to bit 63 and back, so
                        // FF FE reads as -2 for SINT2 and as 65534 for UINT2.
                        number = bits << (64 - 8 * size_) >> (64 - 8 * size_);
                        break;
                    case E_DATA_TYPE.REAL4:
                        number = BitConverter.Int32BitsToSingle((int)bits);
                        break;
                    case E_DATA_TYPE.REAL8:
                        number = BitConverter.Int64BitsToDouble(bits);
                        break;
                    default:
                        number = bits;
                        break;
                }
                // Undoes the write's scaling: raw 50 with the example above reads back as 50 *
                // 0.05 + 10 = 12.5.
                value[i] = number * Scale + info_.Offset;
            }
            return value;
        }

        /// <summary>
        /// Numbers must lie within Min..Max (else ArgumentOutOfRangeException), enum names must be
        /// names of the signal and numbers numbers (else FormatException); text is joined back at its
        /// commas and must fit the signal (else ArgumentOutOfRangeException).
        /// </summary>
        public byte[] ConvertString(String[] value)
        {
            switch (info_.ConverterType)
            {
                case ConverterType.Enum:
                    // Each name is swapped for its key, which is then encoded like a number
                    // without the Min and Max check.
                    return Convert(value.Select(KeyOf).ToArray());
                case ConverterType.ASCII:
                    // Commas split off by the caller are put back, so text may contain them;
                    // shorter text is padded with zero bytes to ByteLength.
                    byte[] text = Encoding.ASCII.GetBytes(String.Join(",", value));
                    if (text.Length > info_.ByteLength)
                        throw new ArgumentOutOfRangeException(nameof(value), String.Format("{0} holds at most {1} characters.", info_.Name, info_.ByteLength));
                    Array.Resize(ref text, info_.ByteLength);
                    return text;
                default:
                    // The range check is on the values as given, before scaling; one bad element
                    // refuses the whole write.
                    double[] numbers = value.Select(v => double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
                    if (numbers.Any(n => n < info_.Min || n > info_.Max))
                        throw new ArgumentOutOfRangeException(nameof(value), String.Format("{0} takes values from {1} to {2}.", info_.Name, info_.Min, info_.Max));
                    return Convert(numbers);
            }
        }

        /// <inheritdoc/>
        public String[] ConvertString(byte[] rawValue)
        {
            switch (info_.ConverterType)
            {
                case ConverterType.Enum:
                    // Shows the first name listed for each key; a raw key with no entry throws.
                    return Convert(rawValue).Select(key => info_.Enums[(int)key][0]).ToArray();
                case ConverterType.ASCII:
                    int end = Array.IndexOf(rawValue, (byte)0);
                    // Text ends at the first zero byte, or uses every byte when there is none.
                    return new[] { Encoding.ASCII.GetString(rawValue, 0, end < 0 ? rawValue.Length : end) };
                default:
                    // An empty Format falls back to "G", the general numeric format.
                    String format = String.IsNullOrEmpty(info_.Format) ? "G" : info_.Format;
                    return Convert(rawValue).Select(v => v.ToString(format, CultureInfo.InvariantCulture)).ToArray();
            }
        }

        private double KeyOf(String name)
        {
            // Searches each key's names in order; the first key that lists the name wins.
            foreach (KeyValuePair<int, String[]> entry in info_.Enums)
            {
                if (entry.Value.Contains(name))
                    return entry.Key;
            }
            throw new FormatException(String.Format("'{0}' is not a value of {1}.", name, info_.Name));
        }
    }
}
