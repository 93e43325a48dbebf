using System;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// Provide a way to convert from a raw bytewise array to a single string value, 
    /// or from a single string value to a raw bytewise value.
    /// </summary>
    public interface IValueConverter
    {
        /// <summary>
        /// Convert from doubles to bytes
        /// </summary>
        /// <param name="value">The values to convert to raw bytes</param>
        /// <returns>The raw hex bytes corresponding to the provided value</returns>
        byte[] Convert(double[] value);

        /// <summary>
        /// Converting bytes back to doubles reverses Convert(double[]).
        /// </summary>
        double[] Convert(byte[] rawValue);

        /// <summary>
        /// These are named ConvertString because the return type alone cannot tell overloads apart.
        /// ConvertString(byte[]) could not coexist with Convert(byte[]).
        /// </summary>
        byte[] ConvertString(String[] value);

        /// <summary>
        /// The output holds one string per element, matching the array form of
        /// ConvertString(String[]).
        /// </summary>
        String[] ConvertString(byte[] rawValue);

    }


}
