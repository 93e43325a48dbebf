/*
 * Describes one signal of the module and moves it to and from XML. Each writable property whose
 * type is a string, a primitive or an enum becomes an attribute of a Signal element, found by
 * reflection in Attributes, while the row and column headers and the enum names become child
 * elements. FromXml is how RIL builds its signal table from the module's reply. Table and Item are
 * internal and reach RIL only through IInternalSignalInfo, where they address the signal in read
 * and write requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SelviTia.Interfaces;

namespace RaptorInterfaceLibrary
{
    /// <summary>
    /// The library's <see cref="ISignalInfo"/>. It is written as a &lt;Signal&gt; element, one attribute
    /// per scalar property, and read back with <see cref="FromXml"/>.
    /// </summary>
    public class SignalInfo : ISignalInfo, IInternalSignalInfo
    {
        /// <inheritdoc/>
        public String Name { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public Double Min { get; private set; }

        /// <inheritdoc/>
        public Double Max { get; private set; }

        /// <inheritdoc/>
        public String Units { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public String Help { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public String RowPrelookup { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public String ColPrelookup { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public String Output { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public int RowLen { get; private set; }

        /// <inheritdoc/>
        public int ColLen { get; private set; }

        /// <inheritdoc/>
        public int ReadAccessLevel { get; private set; }

        /// <inheritdoc/>
        public int WriteAccessLevel { get; private set; }

        /// <inheritdoc/>
        public SignalType Type { get; private set; }

        /// <inheritdoc/>
        public E_CLASS Class { get; private set; }

        /// <inheritdoc/>
        public int ByteLength { get; private set; }

        /// <inheritdoc/>
        public E_DATA_TYPE DataType { get; private set; }

        /// <inheritdoc/>
        public ConverterType ConverterType { get; private set; }

        /// <inheritdoc/>
        public String[] ColumnHeaders { get; private set; } = new String[0];

        /// <inheritdoc/>
        public String[] RowHeaders { get; private set; } = new String[0];

        /// <inheritdoc/>
        public String Group { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public Double Exp { get; private set; }

        /// <inheritdoc/>
        public Double Gain { get; private set; } = 1;

        /// <inheritdoc/>
        public Double Offset { get; private set; }

        /// <inheritdoc/>
        public String Format { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public Dictionary<int, String[]> Enums { get; private set; } = new Dictionary<int, String[]>();

        /// <inheritdoc/>
        public bool IsEnum
        {
            // Derived from ConverterType and without a setter, so it is not written to XML.
            get { return ConverterType == ConverterType.Enum; }
        }

        /// <summary>
        /// Internal, yet written to XML because Attributes also takes non-public properties.
        /// </summary>
        internal int Table { get; private set; }

        internal int Item { get; private set; }

        /// <summary>
        /// These explicit members hand the internal values to RIL, which casts to
        /// IInternalSignalInfo; having no setters, they are left out of the XML.
        /// </summary>
        int IInternalSignalInfo.Table
        {
            get { return Table; }
        }

        int IInternalSignalInfo.Item
        {
            get { return Item; }
        }

        /// <inheritdoc/>
        public String ToXml()
        {
            // Attribute values are formatted with the invariant culture so they parse back the
            // same way on any machine. Each enum name becomes its own Enum element carrying its
            // key, so a key with two names gives two elements.
            XElement signal = new XElement("Signal",
                Attributes().Select(p => new XAttribute(p.Name, String.Format(CultureInfo.InvariantCulture, "{0}", p.GetValue(this)))),
                RowHeaders.Select(header => new XElement("RowHeader", header)),
                ColumnHeaders.Select(header => new XElement("ColumnHeader", header)),
                Enums.SelectMany(e => e.Value.Select(name => new XElement("Enum", new XAttribute("Key", e.Key), name))));
            return signal.ToString();
        }

        /// <summary>
        /// Reads a signal back from the XML that <see cref="ToXml"/> writes; absent attributes keep
        /// their defaults.
        /// </summary>
        public static SignalInfo FromXml(String xml)
        {
            XElement signal = XElement.Parse(xml);
            SignalInfo info = new SignalInfo();
            foreach (PropertyInfo property in Attributes())
            {
                // A missing attribute keeps its default, such as Gain 1; enum-typed properties are
                // parsed by name and the rest converted from invariant text, so a malformed value
                // throws.
                String text = (String)signal.Attribute(property.Name);
                if (text != null)
                    property.SetValue(info, property.PropertyType.IsEnum
                        ? Enum.Parse(property.PropertyType, text)
                        : Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture));
            }
            // Header order follows element order.
            info.RowHeaders = signal.Elements("RowHeader").Select(e => e.Value).ToArray();
            info.ColumnHeaders = signal.Elements("ColumnHeader").Select(e => e.Value).ToArray();
            // Enum elements are grouped by Key, so names sharing a key end up in one array in
            // document order; ValueConverter shows the first and accepts any of them.
            info.Enums = signal.Elements("Enum").GroupBy(e => (int)e.Attribute("Key"))
                .ToDictionary(g => g.Key, g => g.Select(e => e.Value).ToArray());
            return info;
        }

        private static IEnumerable<PropertyInfo> Attributes()
        {
            // Public and internal instance properties with any setter count, as long as the type
            // is a string, a primitive such as int or double, or an enum.
            return typeof(SignalInfo).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.CanWrite && (p.PropertyType == typeof(String) || p.PropertyType.IsPrimitive || p.PropertyType.IsEnum));
        }
    }
}
