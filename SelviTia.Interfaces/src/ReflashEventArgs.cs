using System;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// Arguments that are passed to <see cref="ISelviTia.ReflashMessage"/>.
    /// Contains information about the current state of a reflash operation:
    /// <list>
    /// <item>What phase of the reflash operation we are in;</item>
    /// <item>What percentage of the given phase has been completed;</item>
    /// <item>Whether or not an exception has been raised during the reflash operation.</item>
    /// </list>
    /// </summary>
    public class ReflashEventArgs : MessageEventArgs
    {
        /// <summary>
        /// The <see cref="Interfaces.ReflashState"/> that a reflash operation is in.
        /// </summary>
        public ReflashState State { get; private set; }

        /// <summary>
        /// How far along the current <see cref="State"/> is.
        /// </summary>
        public int ProgressPercent { get; private set; }

        /// <summary>
        /// The exception object itself is not kept. Only its Message reaches handlers.
        /// </summary>
        public ReflashEventArgs(ReflashState state, int progress, Exception ex)
            : base("ReflashEvent", Severity.INFORMATION) // create new with general message type and information severity type
        {
            // State and progress are stored even when ex is given, so an error report still shows
            // which phase failed and how far it got.
            this.State = state;
            this.ProgressPercent = progress;
            // With no exception, the message stays "ReflashEvent" at INFORMATION severity.
            if (ex != null)
            {
                // Raising the severity to ERROR is how handlers tell a failure from a progress
                // report.
                this.MessageSeverity = Severity.ERROR;
                Message = ex.Message;
            }
        }
    }
}
