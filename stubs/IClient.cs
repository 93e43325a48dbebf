// Stand-in for the host's native CAN client that hands the program an IClient*. It carries the
// frames between the program and one module stand-in, held as a GCHandle so the struct stays unmanaged.
using System;
using System.Runtime.InteropServices;
using SelviTia.Interfaces;
using Stubs;

namespace Raptor
{
    /// <summary>
    /// The host's CAN client, joined to one module on the bus.
    /// </summary>
    public struct IClient
    {
        private readonly IntPtr module_;

        /// <summary>
        /// Put a client on the bus of the given module.
        /// </summary>
        public IClient(Module module)
        {
            this.module_ = GCHandle.ToIntPtr(GCHandle.Alloc(module));
        }

        private Module Module
        {
            get { return (Module)GCHandle.FromIntPtr(module_).Target; }
        }

        /// <summary>
        /// Send a frame on the bus.
        /// </summary>
        public void Transmit(ProtocolMessageEventArgs frame)
        {
            Module.Accept(frame);
        }

        /// <summary>
        /// Hand every frame the client receives to the handler.
        /// </summary>
        public void Listen(EventHandler<ProtocolMessageEventArgs> handler)
        {
            Module.Reply += handler;
        }
    }
}
