using System;

namespace SelviTia.Interfaces
{
    
    /// <summary>
    /// This class contains the data passed when the library provides an update on its connection status.
    /// </summary>
    public class ConnectionStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The new state of connection to the remote module.
        /// </summary>
        public ConnectionState State { get; private set; }

        /// <summary>
        /// If an error occurred, this object will contain information about the error.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Create a ConnectionStateChangeEventArgs object.
        /// </summary>
        /// <param name="state">The new state of connection to the remote module.</param>
        /// <param name="ex">If an error occurred, this object will contain information about the error.</param>
        public ConnectionStateChangeEventArgs(ConnectionState state, Exception ex)
        {
            // The state is set even when an exception is given, so handlers can report both the
            // new state and its cause.
            this.State = state;
            // Null means the change was not caused by an error.
            this.Exception = ex;
        }

    }
}
