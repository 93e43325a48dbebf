/*
 * Bridges a client's message channel to a reflash library instance. Frames the library emits are
 * sent through the client, and frames the client receives go into the current instance. Each
 * reflash builds a fresh instance, so cancel and dispose act only on the latest one.
 */
using System;
using SelviTia.Interfaces;

namespace Raptor
{
    internal class Flash : IDisposable
    {
        /// <summary>
        /// Raw pointer set once in the constructor and dereferenced on every Transmit, so the
        /// client must outlive this object.
        /// </summary>
        private unsafe IClient* client_;
        private RaptorInterfaceLibrary.RIL ril_;

        public unsafe Flash(IClient* client)
        {
            this.client_ = client;
            // Registered before any library instance exists; until Reflash runs, the null check in
            // Receive drops incoming frames.
            client->Listen(Receive);
        }

        /// <summary>
        /// Connects to the module at the given addresses through the client and reflashes it with
        /// the package, reporting each step to progress.
        /// </summary>
        public void Reflash(int toolAddress, int ecuAddress, String packageFileName, EventHandler<ReflashEventArgs> progress)
        {
            // Dropping the previous instance stops its handlers from sending frames or reporting
            // progress into the new run.
            DisposeRil();
            ril_ = new RaptorInterfaceLibrary.RIL();
            ril_.NewProtocolMessage += Transmit;
            ril_.ReflashMessage += progress;
            // Handlers are attached first, so any frame or progress message raised by Connect or
            // Reflash is already routed.
            ril_.Connect(toolAddress, ecuAddress, 1);
            ril_.Reflash(packageFileName);
        }

        private unsafe void Transmit(object sender, ProtocolMessageEventArgs frame)
        {
            client_->Transmit(frame);
        }

        private void Receive(object sender, ProtocolMessageEventArgs frame)
        {
            this.ril_?.AcceptProtocolMessage(frame.ID, frame.Extended, frame.Data, frame.MessageLength);
        }

        private void DisposeRil()
        {
            ril_?.Dispose();
            ril_ = null;
        }

        public void Cancel()
        {
            // Does nothing when no reflash has started or after disposal.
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
