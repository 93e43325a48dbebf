using System;
using System.Collections.Generic;
using System.IO;
using RaptorInterfaceLibrary;
using SelviTia.Interfaces;
using Stubs;

namespace Tests
{
    /// <summary>
    /// A RIL and a blank module stand-in at 0x10 on one bus, recording what the RIL raises.
    /// </summary>
    internal sealed class Bench
    {
        public static readonly String Sample = Path.Combine(AppContext.BaseDirectory, "samples", "sample.rpg");

        public readonly Module Module = new Module(0x10, 3, 7);
        public readonly RIL Ril = new RIL();
        public readonly List<MessageEventArgs> Messages = new List<MessageEventArgs>();
        public readonly List<ReflashEventArgs> Steps = new List<ReflashEventArgs>();

        public Bench()
        {
            Ril.NewProtocolMessage += (sender, frame) => Module.Accept(frame);
            Module.Reply += (sender, frame) => Ril.AcceptProtocolMessage(frame.ID, frame.Extended, frame.Data, frame.MessageLength);
            Ril.UserMessage += (sender, message) => Messages.Add(message);
            Ril.ReflashMessage += (sender, step) => Steps.Add(step);
        }

        /// <summary>
        /// Flashes the sample and connects again at access level 2.
        /// </summary>
        public static Bench Flashed()
        {
            Bench bench = new Bench();
            bench.Ril.Connect(0xF5, 0x10, 1);
            bench.Ril.Reflash(Sample);
            bench.Ril.Connect(0xF5, 0x10, 2);
            return bench;
        }
    }
}
