using System;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// This pairs a string value with its metadata. The Parse members convert that string on demand
    /// and throw FormatException when the matching CanParse flag is false.
    /// </summary>
    public interface ISignalValue
    {
        /// <summary>
        /// The information about the signal linked to this value.
        /// </summary>
        ISignalInfo SignalInfo { get; }

        /// <summary>
        /// The string value of the signal.
        /// </summary>
        String Value { get; }

        #region  VALUE PARSING METHODS
        /// <summary>
        /// An indication of if this object can be parsed to a double value.
        /// </summary>
        bool CanParseToDouble { get; }

        /// <summary>
        /// Parse the current value to it's number representation.
        /// Throws a FormatException if <see cref="CanParseToDouble"/> is false.
        /// </summary>
        /// <returns>Signal value as number.</returns>
        /// <exception cref="FormatException">Signal has no number value.</exception>
        Double Parse();

        /// <summary>
        /// An indication of if we can parse this object's value to an array (one-dimensional set) of values.
        /// </summary>
        bool CanParseToArray { get; }

        /// <summary>
        /// Parse the current value to an array (its number representation) of values. Useful in the grid-like display.
        /// Throws a FormatException if <see cref="CanParseToArray"/> is false.
        /// </summary>
        Double[] ParseToArray();

        /// <summary>
        /// An indication of if we can parse this object's value to an array (a true two-dimensional set) of values.
        /// </summary>
        bool CanParseToTable { get; }

        /// <summary>
        /// Parse the current value to a table (two-dimensional array) (its number representation) of values. 
        /// Useful in the grid-like display.
        /// Throws a FormatException if <see cref="CanParseToTable"/> is false.
        /// </summary>
        Double[,] ParseToTable();
        #endregion  VALUE PARSING METHODS  

        /// <summary>
        /// Provide an XML-serialized version of this object.
        /// </summary>
        /// <returns>Serialized XML.</returns>
        String ToXml();
    }

}
