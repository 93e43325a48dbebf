/*
 * Holds a signal's value as the comma-joined text RIL builds and parses it on demand into one
 * number, a flat array or a table, each only for numeric signals. The Can checks decide when a
 * parse may run, and each parse throws FormatException when its check fails.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SelviTia.Interfaces;

namespace RaptorInterfaceLibrary
{
    /// <summary>
    /// The library's <see cref="ISignalValue"/>: a signal's value as text, its elements joined by ",".
    /// </summary>
    public class SignalValue : ISignalValue
    {
        /// <summary>
        /// Create a value of the given signal.
        /// </summary>
        public SignalValue(ISignalInfo signalInfo, String value)
        {
            this.SignalInfo = signalInfo;
            this.Value = value;
        }

        /// <inheritdoc/>
        public ISignalInfo SignalInfo { get; private set; }

        /// <inheritdoc/>
        public String Value { get; private set; }

        /// <inheritdoc/>
        public bool CanParseToDouble
        {
            // One number means a numeric signal whose text has no comma.
            get { return CanParseToArray && Elements.Length == 1; }
        }

        /// <inheritdoc/>
        public bool CanParseToArray
        {
            // Enum and ASCII values are text, so only numeric converters parse.
            get { return SignalInfo.ConverterType == ConverterType.Numeric; }
        }

        /// <inheritdoc/>
        public bool CanParseToTable
        {
            // The element count must equal RowLen * ColLen; a 2 by 3 table needs 6 elements.
            get { return CanParseToArray && Elements.Length == SignalInfo.RowLen * SignalInfo.ColLen; }
        }

        private String[] Elements
        {
            // Split each time it is asked; an empty value gives one empty element, which passes
            // the count checks but fails to parse.
            get { return Value.Split(','); }
        }

        /// <inheritdoc/>
        public Double Parse()
        {
            if (!CanParseToDouble)
                throw new FormatException(String.Format("{0} is not one number.", SignalInfo.Name));
            return ParseToArray()[0];
        }

        /// <inheritdoc/>
        public Double[] ParseToArray()
        {
            if (!CanParseToArray)
                throw new FormatException(String.Format("{0} is not numeric.", SignalInfo.Name));
            // Invariant culture matches the text ValueConverter writes.
            return Elements.Select(e => double.Parse(e, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <inheritdoc/>
        public Double[,] ParseToTable()
        {
            if (!CanParseToTable)
                throw new FormatException(String.Format("{0} is not a table of {1} by {2}.", SignalInfo.Name, SignalInfo.RowLen, SignalInfo.ColLen));
            Double[] elements = ParseToArray();
            Double[,] table = new Double[SignalInfo.RowLen, SignalInfo.ColLen];
            // Elements fill the table row by row: with ColLen 3, element 4 goes to [1, 1].
            for (int i = 0; i < elements.Length; i++)
                table[i / SignalInfo.ColLen, i % SignalInfo.ColLen] = elements[i];
            return table;
        }

        /// <inheritdoc/>
        public String ToXml()
        {
            // The value becomes an attribute, with the signal's own XML nested inside.
            return new XElement("SignalValue", new XAttribute("Value", Value), XElement.Parse(SignalInfo.ToXml())).ToString();
        }
    }
}
