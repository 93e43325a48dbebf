using System;
using System.IO;
using SelviTia.Interfaces;
using Stubs;

namespace Raptor
{
    /// <summary>
    /// The program's start: reflashes the module on the host's CAN bus with a package.
    /// </summary>
    internal static class Program
    {
        private const int ToolAddress = 0xF5;
        private const int EcuAddress = 0x10;

        /// <summary>
        /// Reflashes a module with the package named by the first argument; Ctrl+C cancels.
        /// </summary>
        public static unsafe int Main(String[] args)
        {
            if (args.Length == 0 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine(args.Length == 0 ? "Usage: Raptor <package.rpg>" : "Package not found: " + args[0]);
                return 1;
            }
            IClient client = new IClient(new Module(EcuAddress, 1, 0));
            using (Flash flash = new Flash(&client))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    flash.Cancel();
                };
                flash.Reflash(ToolAddress, EcuAddress, args[0], (sender, e) =>
                    Console.WriteLine("{0} {1}%{2}", e.State, e.ProgressPercent, e.MessageSeverity == Severity.ERROR ? ": " + e.Message : String.Empty));
            }
            return 0;
        }
    }
}
