using System;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// A class signifying that an invalid reflash message has been sent to a given module
    /// or that a module has sent a reflash message in response to a user action at the wrong time.
    /// </summary>
    public class InvalidReflashMessageException : Exception
    {

        /// <summary>
        /// The caller supplies the message, which is the only place the bad message or timing is
        /// described.
        /// </summary>
        public InvalidReflashMessageException(String message)
            : base(message)
        {

        }
    }
}
