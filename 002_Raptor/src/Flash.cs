using System;

namespace Raptor
{
    internal class Flash : IDisposable
    {
        private unsafe IClient* client_;
        private RaptorInterfaceLibrary.RIL ril_;

        public unsafe Flash(IClient* client)
        {
            this.client_ = client;
        }

        private void DisposeRil()
        {
            (ril_ as IDisposable)?.Dispose();
            // Clearing the field makes a second disposal, and any later Cancel, do nothing.
            ril_ = null;
        }

        public void Cancel()
        {
            // Does nothing when no reflash interface is held.
            this.ril_?.CancelReflash();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeRil();
            }
            else
            {
                //The object is destroyed by the GC - not us
                DisposeRil();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
