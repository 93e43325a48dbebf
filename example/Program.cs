using System;
using RaptorInterfaceLibrary;
using Stubs;

namespace Example
{
    /// <summary>
    /// The library's example: flashes a blank module stand-in with a package, prints every signal's
    /// value, and sets one signal when a name and a value are given.
    /// </summary>
    internal static class Program
    {
        public static int Main(String[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: Example <package.rpg> [signal value]");
                return 1;
            }
            Module module = new Module(0x10, 1, 0);
            using (RIL ril = new RIL())
            {
                ril.NewProtocolMessage += (sender, frame) => module.Accept(frame);
                module.Reply += (sender, frame) => ril.AcceptProtocolMessage(frame.ID, frame.Extended, frame.Data, frame.MessageLength);
                ril.Connect(0xF5, 0x10, 2);
                ril.Reflash(args[0]);
                ril.Connect(0xF5, 0x10, 2);
                foreach (String name in ril.GetSignals().Keys)
                    Console.WriteLine("{0} = {1}", name, ril.GetSignalValue(name).Value);
                if (args.Length >= 3)
                    Console.WriteLine("{0} set to {1}", args[1], ril.SetSignalValue(ril.GetSignalInfo(args[1]), args[2]).Value);
            }
            return 0;
        }
    }
}
