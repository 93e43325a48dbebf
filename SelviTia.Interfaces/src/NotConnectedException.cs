using System;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// A class signifying an error where the library is in a state not connected to a module.
    /// </summary>
    public class NotConnectedException : Exception
    {

        /// <summary>
        /// The message is fixed, so every "not connected" error reads the same whatever operation
        /// raised it.
        /// </summary>
        public NotConnectedException()
            : base("Not connected to a module.")
        {
        }

    }
}
