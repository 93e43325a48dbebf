using System;
using System.Collections.Generic;

namespace SelviTia.Interfaces
{

    /// <summary>
    /// The public interface by which consumers of this library should be interacting 
    /// with signal info data.
    /// </summary>
    public interface ISignalInfo
    {

        #region BASIC SIGNAL INFO
        
        /// <summary>
        /// Name.
        /// </summary>
        String Name
        {
            // Implementers supply these read-only values. Nothing in this interface lets a
            // consumer change signal metadata.
            get;
        }

        /// <summary>
        /// Minimum value that the signal may be set to.
        /// </summary>
        Double Min
        {
            // Min and Max are doubles even for integer data types, so callers compare against them
            // in floating point.
            get;
        }

        /// <summary>
        /// Maximum value that the signal may be set to.
        /// </summary>
        Double Max
        {
            get;
        }

        /// <summary>
        /// Units associated with the signal value.
        /// </summary>
        String Units
        {
            get;
        }

        /// <summary>
        /// Short description of what the signal does.
        /// </summary>
        String Help
        {
            get;
        }

        /// <summary>
        /// Name of the row prelookup, empty string if there is no prelookup.
        /// </summary>
        String RowPrelookup
        {
            // An empty string, not null, means there is no prelookup.
            get;
        }

        /// <summary>
        /// Name of the column prelookup, empty string if there is no prelookup.
        /// </summary>
        String ColPrelookup
        {
            get;
        }

        /// <summary>
        /// Name of the output signal, empty string if the signal implies no output.
        /// </summary>
        String Output
        {
            // An empty string, not null, means there is no output signal.
            get;
        }

        /// <summary>
        /// Amount of rows in the signal.
        /// </summary>
        int RowLen
        {
            // For a scalar, RowLen and ColLen together describe the shape that ParseToArray and
            // ParseToTable return.
            get;
        }

        /// <summary>
        /// Amount of columns in the signal.
        /// </summary>
        int ColLen
        {
            get;
        }

        /// <summary>
        /// Read access level required for this signal.
        /// </summary>
        int ReadAccessLevel
        {
            // Access levels are plain ints and are compared against the level passed to
            // ISelviTia.Connect.
            get;
        }

        /// <summary>
        /// Write access level required for this signal.
        /// </summary>
        int WriteAccessLevel
        {
            get;
        }
        #endregion

        #region PARSING INFO
        
        /// <summary>
        /// What type of data the signal contains.
        /// </summary>
        SignalType Type
        {
            get;
        }

        /// <summary>
        /// An indication of all of the groupings that this signal belongs to.
        /// </summary>
        E_CLASS Class
        {
            get;
        }
        
        /// <summary>
        /// How much memory your machine would need to hold the size of the value.
        /// </summary>
        int ByteLength
        {
            // ByteLength is not implied by DataType. For text or array signals it is the whole
            // value, not one element.
            get;
        }

        /// <summary>
        /// An indication of how this signal should be interpreted.
        /// </summary>
        E_DATA_TYPE DataType
        {
            get;
        }

        /// <summary>
        /// How converting between a string value and raw hex value should happen.
        /// </summary>
        ConverterType ConverterType
        {
            // This selects the conversion path: Numeric, Enum or ASCII.
            get;
        }

        /// <summary>
        /// Column headers for the array values, if this is a multi-dimensional array. Empty otherwise.
        /// </summary>
        String[] ColumnHeaders
        {
            // Use empty arrays, not null, when there are no headers.
            get;
        }

        /// <summary>
        /// Row headers for the array values, if IS an array of any dimension. Empty otherwise.
        /// </summary>
        String[] RowHeaders
        {
            get;
        }

        /// <summary>
        /// Serialized version of this signal value into XML. 
        /// To de-serialize use the library-provided <see cref="ISignalInfo"/> implementation's accessor.
        /// </summary>
        /// <returns>Serialized XML.</returns>
        String ToXml();
        #endregion

        String Group
        {
            get;
        }

        Double Exp
        {
            get;
        }

        Double Gain
        {
            get;
        }

        Double Offset
        {
            get;
        }

        String Format
        {
            get;
        }

        /// <summary>
        /// Keyed by int. Each entry maps to an array of names, so one key can carry several
        /// strings.
        /// </summary>
        Dictionary<int, String[]> Enums
        {
            get;
        }

        /// <summary>
        /// IsEnum should agree with ConverterType.Enum and with Enums holding entries.
        /// </summary>
        bool IsEnum
        {
            get;
        }
    }
}
