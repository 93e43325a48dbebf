/*
 * Lists the signals of the flashed sample build and reads their descriptions, then round-trips
 * SignalInfo through its XML. It also checks that signal calls need both a connection and a known
 * name.
 */
using System;
using System.Collections.Generic;
using RaptorInterfaceLibrary;
using SelviTia.Interfaces;
using Xunit;

namespace Tests
{
    public class SignalTests
    {
        [Fact]
        public void SignalsOfTheSampleBuildAreListed()
        {
            // Flashed leaves the module in APPLICATION, the mode that Module's signal services
            // require.
            Bench bench = Bench.Flashed();
            // Module sends the build's Signal elements in document order, and the keys are
            // expected in that same order.
            Assert.Equal(new[] { "ArmSpeedLimit", "JointTrim", "GripMap", "DriveMode", "RobotName", "SafetyStopTime" }, bench.Ril.GetSignals().Keys);
            ISignalInfo grip = bench.Ril.GetSignalInfo("GripMap");
            Assert.Equal(SignalType.MAP, grip.Type);
            Assert.Equal(E_CLASS.INTERPOLATION_2D, grip.Class);
            Assert.Equal(E_DATA_TYPE.UINT1, grip.DataType);
            // ByteLength 6 equals RowLen 2 times ColLen 3.
            Assert.Equal(6, grip.ByteLength);
            Assert.Equal(2, grip.RowLen);
            Assert.Equal(3, grip.ColLen);
            Assert.Equal(new[] { "Soft", "Hard" }, grip.RowHeaders);
            Assert.Equal(new[] { "Slow", "Medium", "Fast" }, grip.ColumnHeaders);
            Assert.Equal(0, grip.Min);
            Assert.Equal(100, grip.Max);
            ISignalInfo mode = bench.Ril.GetSignalInfo("DriveMode");
            Assert.True(mode.IsEnum);
            // Enums maps each key to a list of names, and [0] takes the first name for each of
            // keys 0 to 2.
            Assert.Equal(new[] { "Manual", "Assisted", "Automatic" }, new[] { mode.Enums[0][0], mode.Enums[1][0], mode.Enums[2][0] });
        }

        [Fact]
        public void SignalInfoReadsBackItsXml()
        {
            ISignalInfo speed = Bench.Flashed().Ril.GetSignalInfo("ArmSpeedLimit");
            SignalInfo copy = SignalInfo.FromXml(speed.ToXml());
            Assert.Equal(speed.ToXml(), copy.ToXml());
            Assert.Equal(0.1, copy.Gain);
            Assert.Equal("0.0", copy.Format);
            Assert.Equal(1, ((IInternalSignalInfo)copy).Table);

            // Both Enum elements share Key 1 and are kept in order under it, while the attributes
            // left out read as Gain 1, empty Units and no row headers.
            SignalInfo shared = SignalInfo.FromXml("<Signal Name=\"Light\"><Enum Key=\"1\">On</Enum><Enum Key=\"1\">Lit</Enum></Signal>");
            Assert.Equal(new[] { "On", "Lit" }, shared.Enums[1]);
            Assert.Equal(1, shared.Gain);
            Assert.Equal(String.Empty, shared.Units);
            Assert.Empty(shared.RowHeaders);
        }

        [Fact]
        public void SignalCallsNeedAConnectionAndAKnownName()
        {
            Bench bench = new Bench();
            Assert.Throws<NotConnectedException>(() => bench.Ril.GetSignals());
            Assert.Throws<NotConnectedException>(() => bench.Ril.GetSignalValue("ArmSpeedLimit"));
            bench = Bench.Flashed();
            Assert.Throws<KeyNotFoundException>(() => bench.Ril.GetSignalInfo("NoSuchSignal"));
            // An unknown name also raises an ERROR user message.
            Assert.Equal(Severity.ERROR, bench.Messages[bench.Messages.Count - 1].MessageSeverity);
            bench.Ril.Disconnect();
            Assert.Throws<NotConnectedException>(() => bench.Ril.SetSignalValue(SignalInfo.FromXml("<Signal Name=\"DriveMode\" />"), "Manual"));
        }
    }
}
