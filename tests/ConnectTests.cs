/*
 * Drives the RIL's Connect and Disconnect over the Bench bus, where the in-memory module at 0x10
 * answers at once. It checks the connection state and the module facts read back, a connect to an
 * address nobody answers, and that frames the module did not send are dropped.
 */
using System.Linq;
using SelviTia.Interfaces;
using Xunit;

namespace Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectsToBlankModuleAndDisconnects()
        {
            Bench bench = new Bench();
            bench.Ril.Connect(0xF5, 0x10, 1);
            Assert.Equal(ConnectionState.CONNECTED, bench.Ril.ConnectionState);
            // A blank module answers in HARDBOOT, and the revisions are the 3 and 7 that Bench
            // passes to its Module.
            Assert.Equal(ModuleOperatingMode.HARDBOOT, bench.Ril.ModuleOperatingMode);
            Assert.Equal(3u, bench.Ril.HwMajRev);
            Assert.Equal(7, bench.Ril.HwMinRev);
            Assert.Contains(bench.Messages, m => m.MessageSeverity == Severity.INFORMATION);
            bench.Ril.Disconnect();
            Assert.Equal(ConnectionState.DISCONNECTED, bench.Ril.ConnectionState);
        }

        [Fact]
        public void ConnectWhereNoModuleAnswersFails()
        {
            Bench bench = new Bench();
            UnableToConnectException ex = Assert.Throws<UnableToConnectException>(() => bench.Ril.Connect(0xF5, 0x20, 1));
            Assert.Equal(ConnectionState.DISCONNECTED, bench.Ril.ConnectionState);
            Assert.Equal(ex.Message, bench.Messages.Last().Message);
            Assert.Equal(Severity.ERROR, bench.Messages.Last().MessageSeverity);
        }

        [Fact]
        public void ForeignOrEmptyFramesAreIgnored()
        {
            Bench bench = new Bench();
            bench.Ril.Connect(0xF5, 0x10, 1);
            byte[] piece = { 0, 0x7F, 0x01, 0, 0, 0, 0, 0 };
            // The module's replies carry 0x18DA0000 | 0xF5 << 8 | 0x10 = 0x18DAF510, so this ID,
            // ending in 0x11, is not one of them; the next frame is a standard frame and the last
            // has no data.
            bench.Ril.AcceptProtocolMessage(0x18DAF511, true, piece, 8);
            bench.Ril.AcceptProtocolMessage(0x18DAF510, false, piece, 8);
            bench.Ril.AcceptProtocolMessage(0x18DAF510, true, null, 8);
            Assert.Equal(ConnectionState.CONNECTED, bench.Ril.ConnectionState);
            bench.Ril.Connect(0xF5, 0x10, 1);
            Assert.Equal(ModuleOperatingMode.HARDBOOT, bench.Ril.ModuleOperatingMode);
        }
    }
}
