using System;
namespace SelviTia.Interfaces
{
    /// <summary>
    /// Is the type of the signal value (but NOT the object, and not any "pack-level" information -- see E_CLASS).
    /// 
    /// For example, scalars, tables, arrays, ordered arrays.
    /// 
    /// Types of signals:
    /// SCALAR - single value (like a resistor); UI control: double textboxes, etc.
    /// ORDARR - Array (Columns) with ordered values - drop down or spinner;
    /// MAP - Map (rows AND columns) with ordered values - drop down or spinner;
    /// ARRAY - Array or Map with unordered values - textboxes;
    /// ENUMARR - Array (rows) with ordinals identifying symbolic keys - checkbox; (symbol[1] &lt; symbol[2], so, every column has two possible descriptors)
    /// ENUM - Switch that selects rows (map column) or symbolic key (array column) - drop down;
    /// TEXT - Setting name – recognized by a name range; Info only; UI control: textbox;
    /// BITFIELD - Sparse items of an array or map node group; Info only -- eg: if a signal has 3 sections in memory that can be edited; Accepts Binary, octal or hex values and converts what it compiles into to binary (HW specific)
    /// </summary>
    public enum SignalType
    {
        /// <summary>
        /// UNKNOWN is -1, so SCALAR = 0, and default(SignalType) is SCALAR rather than UNKNOWN.
        /// </summary>
        UNKNOWN = -1,	//!- unknown signal class
        SCALAR,		//!- numeral specifying a value means ioc format 0x5=5=0b0101
        ORDARR,		//!- ordered array string of values e.g. 1,2,3   no unordered values like 8,10,13,15 
        MAP,		//!- two-dimensional table
        ARRAY,		//!- numerical array of unordered values
        ENUMARR,	//!- Ordered Array in enum format
        ENUM,		//!- single enumerated value //text value that maps to a numerical value - a STRING-TYPED value that is a VALID KEY IN A DICTIONARY (enums)
        TEXT,		//!- alphanumeric text array - the value is rendered with ascii characters
        /// <summary>
        /// BITFIELD = 7. The rest count up from SCALAR in order.
        /// </summary>
        BITFIELD,	//!- sparsed item with embedded multi-bit values
    };

    /// <summary>
    /// Data type to denote signal types to safely parse between the ISignalValue interface and internals of the library.
    /// </summary>
    public enum ConverterType
    {
        /// <summary>
        /// Numeric = 0 is the default when no converter is set.
        /// </summary>
        Numeric,
        Enum,
        ASCII,
    }

    /// <summary>
    /// Available severities of message output.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// The order is the ranking: a higher value is more severe.
        /// </summary>
        INFORMATION,
        WARNING,
        ERROR
    }

    /// <summary>
    /// An indication of the connection between the library and the remote module.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// DISCONNECTED = 0, so a fresh or default state reads as disconnected.
        /// </summary>
        DISCONNECTED,
        CONNECTING,
        CONNECTED,
    }

    /// <summary>
    /// The available operating modes for reflashing. 
    /// The operating module is what the module should be currently running to successfully reflash.
    /// </summary>
    public enum ModuleOperatingMode
    {
        /// <summary>
        /// UNKNOWN = 0 is the default until a mode has been read from the module.
        /// </summary>
        UNKNOWN,
        APPLICATION,
        SOFTBOOT,
        HARDBOOT,
        UNKNOWN_APPLICATION,

    }

    /// <summary>
    /// The current phase in the reflashing process, that may be communicated through the reflash event handler.
    /// </summary>
    public enum ReflashState
    {
        /// <summary>
        /// NOT_SET = 0 is the default. ProgressPercent refers to whichever of these phases is
        /// current.
        /// </summary>
        NOT_SET,		//!- Not set			
        INITIALIZING,	//!- Initialzing		
        BEGIN,		//!- BEGIN			
        CONNECTING,	//!- Connecting		
        SOFTBOOT,		//!- SOFTBOOT		
        ERASING,		//!- ERASING 		
        APPLICATION,	//!- APPLICATION 	
        SHUTTINGDOWN,	//!- SHUTTINGDOWN 	
        FINISHED,		//!- FINISHED 		
        /// <summary>
        /// CANCELLED and ERROR are end states alongside FINISHED.
        /// </summary>
        CANCELLED,	//!- CANCELLED 		
        ERROR,		//!- ERROR 			
    };

    /// <summary>
    /// Being internal, this is visible only inside this assembly. It lets the library locate a
    /// signal by Table and Item without exposing them.
    /// </summary>
    internal interface IInternalSignalInfo
    {
        int Table { get; }

        int Item { get; }

        E_CLASS Class { get; }
    }
}
