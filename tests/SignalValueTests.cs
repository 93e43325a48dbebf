/*
 * Reads each kind of value of the flashed sample build, and writes values and reads them back. It
 * checks that bad writes throw before anything is sent, and traces ValueConverter between numbers
 * and bytes.
 */
using System;
using RaptorInterfaceLibrary;
using SelviTia.Interfaces;
using Xunit;

namespace Tests
{
    public class SignalValueTests
    {
        [Fact]
        public void EachKindOfValueReads()
        {
            RIL ril = Bench.Flashed().Ril;
            ISignalValue speed = ril.GetSignalValue("ArmSpeedLimit");
            Assert.Equal("90.0", speed.Value);
            Assert.Equal(90.0, speed.Parse(), 9);
            Assert.Equal(new[] { 1.0, -1.0, 0.0, 2.0 }, ril.GetSignalValue("JointTrim").ParseToArray());
            // The table is 2 rows by 3 columns, filled row by row from the stored list. So [1, 0]
            // is its fourth value, 40, and row 1, column 2 below is the sixth, 60.
            Double[,] grip = ril.GetSignalValue("GripMap").ParseToTable();
            Assert.Equal(new[] { 2, 3 }, new[] { grip.GetLength(0), grip.GetLength(1) });
            Assert.Equal(40, grip[1, 0]);
            Assert.Equal("Assisted", ril.GetSignalValue("DriveMode").Value);
            ISignalValue name = ril.GetSignalValue("RobotName");
            Assert.Equal("Welder-01", name.Value);
            // RobotName holds text, so parsing it as a number fails.
            Assert.Throws<FormatException>(() => name.Parse());
            Assert.Equal("60", ril.GetArraySignalValue("GripMap", 1, 2).Value);
            Assert.Contains("<SignalValue Value=\"90.0\">", speed.ToXml());
        }

        [Fact]
        public void WrittenValuesReadBack()
        {
            RIL ril = Bench.Flashed().Ril;
            Assert.Equal("101.5", ril.SetSignalValue(ril.GetSignalInfo("ArmSpeedLimit"), 101.5).Value);
            Assert.Equal("101.5", ril.GetSignalValue("ArmSpeedLimit").Value);
            ril.SetSignalValue(ril.GetSignalInfo("DriveMode"), "Automatic");
            Assert.Equal("Automatic", ril.GetSignalValue("DriveMode").Value);
            // A comma inside a text value stays part of that one value on read-back.
            ril.SetSignalValue(ril.GetSignalInfo("RobotName"), "Arm,2");
            Assert.Equal("Arm,2", ril.GetSignalValue("RobotName").Value);
            ril.SetArraySignalValue(ril.GetSignalInfo("GripMap"), 0, 1, 99);
            // Row 0, column 1 is the list's second value, now 99.
            Assert.Equal("10,99,30,40,50,60", ril.GetSignalValue("GripMap").Value);
        }

        [Fact]
        public void BadWritesAreRefusedBeforeSending()
        {
            Bench bench = Bench.Flashed();
            RIL ril = bench.Ril;
            // Each write is refused: 1200.1 is out of range, "Turbo" is not an enum name, "fast"
            // is not a number, the name is too long, SafetyStopTime is not writable on this
            // level-2 connection, and row 2 lies past GripMap's two rows. Each raises one ERROR
            // message.
            Assert.Throws<ArgumentOutOfRangeException>(() => ril.SetSignalValue(ril.GetSignalInfo("ArmSpeedLimit"), 1200.1));
            Assert.Throws<FormatException>(() => ril.SetSignalValue(ril.GetSignalInfo("DriveMode"), "Turbo"));
            Assert.Throws<FormatException>(() => ril.SetSignalValue(ril.GetSignalInfo("ArmSpeedLimit"), "fast"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ril.SetSignalValue(ril.GetSignalInfo("RobotName"), "A name too long"));
            Assert.Throws<UnauthorizedAccessException>(() => ril.SetSignalValue(ril.GetSignalInfo("SafetyStopTime"), 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => ril.GetArraySignalValue("GripMap", 2, 0));
            Assert.Equal(6, bench.Messages.FindAll(m => m.MessageSeverity == Severity.ERROR).Count);
            // Every value still reads as before, so none of the refused writes reached the module.
            Assert.Equal("90.0", ril.GetSignalValue("ArmSpeedLimit").Value);
            Assert.Equal("1.0,-1.0,0.0,2.0", ril.GetSignalValue("JointTrim").Value);
            Assert.Equal("Assisted", ril.GetSignalValue("DriveMode").Value);
            Assert.Equal("Welder-01", ril.GetSignalValue("RobotName").Value);
            Assert.Equal("0.50", ril.GetSignalValue("SafetyStopTime").Value);
        }

        [Fact]
        public void ConverterKeepsSignAndByteOrder()
        {
            ValueConverter signed = new ValueConverter(SignalInfo.FromXml("<Signal DataType=\"SINT3\" Min=\"-1000\" Max=\"1000\" />"));
            // SINT3 takes three big-endian two's-complement bytes per value: -2 is FF FF FE and
            // 256 is 00 01 00.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFE, 0x00, 0x01, 0x00 }, signed.ConvertString(new[] { "-2", "256" }));
            Assert.Equal(new[] { -2.0, 256.0 }, signed.Convert(new byte[] { 0xFF, 0xFF, 0xFE, 0x00, 0x01, 0x00 }));
            ValueConverter real = new ValueConverter(SignalInfo.FromXml("<Signal DataType=\"REAL4\" Exp=\"-1\" Offset=\"10\" Min=\"-100\" Max=\"100\" />"));
            // The stored bytes are -2.5 as a big-endian single, and 9.75 = -2.5 × 10^-1 + 10, so a
            // value reads as stored × 10^Exp + Offset.
            Assert.Equal(new byte[] { 0xC0, 0x20, 0, 0 }, real.Convert(new[] { 9.75 }));
            Assert.Equal(new[] { "9.75" }, real.ConvertString(new byte[] { 0xC0, 0x20, 0, 0 }));
        }

    }
}
