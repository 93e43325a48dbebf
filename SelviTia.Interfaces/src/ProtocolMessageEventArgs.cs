using System;
using System.Linq;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// The data passed with the NewProtocolMessage event whenever a new protocol message is available.
    /// </summary>
    public class ProtocolMessageEventArgs : EventArgs
    {
        /// <summary>
        /// This leaves ID 0, Extended false, Data null and MessageLength 0, so callers must set
        /// Data before anything reads it.
        /// </summary>
        public ProtocolMessageEventArgs()
        {

        }

        /// <summary>
        /// Create a new ProtocolMessageEventArgs object.
        /// </summary>
        /// <param name="id">The ID of the protocol.</param>
        /// <param name="extended">If the message contains an extended identifier.</param>
        /// <param name="data">The arbitration message data. Should have length of at least 8 bytes.</param>
        /// <param name="length">The amount of bytes intended to be read.</param>
        public ProtocolMessageEventArgs(bool extended, uint id, byte[] data, byte length)
        {
            // Argument order here is (extended, id, ...), but AcceptProtocolMessage takes (id,
            // extended, ...). Check the order when forwarding between them.
            this.Extended = extended;
            this.ID = id;
            // The array is stored by reference, so later changes by the sender show through this
            // object.
            this.Data = data;
            // A byte caps the length at 255, and it is not checked against Data.Length here.
            this.MessageLength = length;
        }

        /// <summary>
        /// The ID of the parameter group.
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// The arbitration message data. Should have length of at least 8 bytes.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// If the message contains an extended identifier.
        /// </summary>
        public bool Extended { get; set; }

        /// <summary>
        /// The number of bytes of the data array to be read.
        /// For example if this was set to 4, only the first 4 bytes of Data would be read from; 
        /// the rest would be ignored.
        /// </summary>
        public byte MessageLength { get; set; }
    }
}
