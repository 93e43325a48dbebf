namespace SelviTia.Interfaces
{
    #region Signal value enums 

    /// <summary>
    /// Values run in order from UNKNOWN = 0, so BOOL1 = 1 through ENUMTEXT = 13. Inserting a member
    /// renumbers every one after it.
    /// </summary>
    public enum E_DATA_TYPE
    {
        UNKNOWN = 0,	//!- unknown data type              
        BOOL1,		//!- 1 byte bitfield into 8 bit numbers
        UINT1,		//!- 1 byte unsigned numeral
        UINT2,		//!- 2 byte unsigned numeral
        UINT3,		//!- 3 byte unsigned numeral
        UINT4,		//!- 4 byte unsigned numeral
        SINT1,		//!- 1 byte signed numeral
        SINT2,		//!- 2 byte signed numeral
        SINT3,		//!- 3 byte signed numeral
        SINT4,		//!- 4 byte signed numeral
        REAL4,		//!- 4 byte IEEE format float number
        REAL8,		//!- 8 byte IEEE format float number
        TEXTCHAR,	//!- sequence of ASCII characters (zero-terminated)
        ENUMTEXT,	//!- sequence of ASCII text from an enumeration list (NULL seperated)
    }

    /// <summary>
    /// An enumeration of classes of signals; that is, these values represent groupings of signals.
    /// </summary>
    public enum E_CLASS
    {
        /// <summary>
        /// UNKNOWN = 0 makes default(E_CLASS) UNKNOWN. The rest follow in order, so ARRAY = 1 and
        /// VAROFST = 10.
        /// </summary>
        UNKNOWN = 0,  //!- unknown class                         
        ARRAY,   //!- arrayed object                       
        BITFIELD,   //!- bitfield object                      
        ENUM,   //!- enumerated object                    
        ENUMARR,   //!- combination of enum and array       
        INTERPOLATION_1D,   //!- interpolation tbl (single sided)  
        INTERPOLATION_2D,   //!- interpolation tbl (double sided)  
        PRELOOKUP,  //!- preinterp table for INTERPOLATION   
        TEXT,   //!- NULL terminated ASCII character set  
        VAR,   //!- fixed address variable               
        VAROFST,   //!- variable accessed via offset ptr     
    }

    /// <summary>
    /// The available protocol types in the system. These cannot be changed externally.
    /// </summary>
    public enum E_PROTOCOLS
    {
        /// <summary>
        /// Values are set explicitly and leave gaps at 2, 4 and 5, so the numbers are fixed codes
        /// rather than positions.
        /// </summary>
        KEY_PROTOCOL = 0,        //!-  0: Keyfob                     
        ERI_PROTOCOL = 1,        //!-  1: ERI                         
        MOTPROG_PROTOCOL = 3,        //!-  3: Moto Prot (Reflash)         
        CANKING_PROTOCOL = 6,        //!-  6: CANKing                     
        BLACKBOX_PROTOCOL = 7,        //!-  7: Blackbox                    
        MICROCHI_PROTOCOL = 8,        //!-  8: Microchip                    
        SMARTREMOTE_PROTOCOL = 9,        //!-  9: SmartRemote                 
        RUI_PROTOCOL = 10,       //!- 10: RUI               
        /// <summary>
        /// Protocol values are meant to fit a single byte, with 255 marking an unrecognised one.
        /// </summary>
        UNKNOWN = 0x00FF,     //!- 255: Unknown protocol          
        /// <summary>
        /// This follows UNKNOWN, so it equals 256, not the number of members listed.
        /// </summary>
        NUM_OF_PROTOCOLS,     //!- Number of protocols in system 
    }

    #endregion
}
