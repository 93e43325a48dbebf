/*
 * Reflashes the sample package over the Bench bus, then checks the ReflashMessage steps, their
 * progress and the module's mode after a reconnect. It also covers requests that must throw before
 * any step is raised, a cancel from a step handler, and a module address where nothing answers.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SelviTia.Interfaces;
using Xunit;

namespace Tests
{
    public class ReflashTests
    {
        [Fact]
        public void ReflashLoadsTheSampleBuild()
        {
            Bench bench = new Bench();
            bench.Ril.Connect(0xF5, 0x10, 1);
            bench.Ril.Reflash(Bench.Sample);
            // Distinct keeps each state once, in order of first appearance, because a state such
            // as APPLICATION is reported many times.
            ReflashState[] states = bench.Steps.Select(s => s.State).Distinct().ToArray();
            Assert.Equal(new[] { ReflashState.INITIALIZING, ReflashState.SOFTBOOT, ReflashState.ERASING, ReflashState.APPLICATION, ReflashState.SHUTTINGDOWN, ReflashState.FINISHED }, states);
            // The APPLICATION steps must number more than one, never fall in percent, and end at
            // 100.
            int[] percents = bench.Steps.Where(s => s.State == ReflashState.APPLICATION).Select(s => s.ProgressPercent).ToArray();
            Assert.True(percents.Length > 1);
            Assert.Equal(percents.OrderBy(p => p), percents);
            Assert.Equal(100, percents.Last());
            Assert.Equal(ConnectionState.DISCONNECTED, bench.Ril.ConnectionState);
            // Reflash leaves the RIL disconnected, so a new connect is needed to read the module's
            // new mode and build IDs.
            bench.Ril.Connect(0xF5, 0x10, 1);
            Assert.Equal(ModuleOperatingMode.APPLICATION, bench.Ril.ModuleOperatingMode);
            Assert.Equal("ARM-APP-1.4.2", bench.Ril.SwIdTxt);
            Assert.Equal("ARM-CAL-0007", bench.Ril.CalIdTxt);
        }

        [Fact]
        public void BadRequestsThrowBeforeTheReflashStarts()
        {
            Bench bench = new Bench();
            Assert.Throws<NotConnectedException>(() => bench.Ril.Reflash(Bench.Sample));
            bench.Ril.Connect(0xF5, 0x10, 1);
            Assert.Throws<PackageNotFoundException>(() => bench.Ril.Reflash("missing.rpg"));
            // notZip holds XML but is no archive, and its failure is expected to wrap an inner
            // exception; noBuild is an archive holding only other.xml and is refused without one.
            String notZip = Path.GetTempFileName();
            String noBuild = notZip + ".zip";
            try
            {
                File.WriteAllText(notZip, "<Build />");
                InvalidPackageException ex = Assert.Throws<InvalidPackageException>(() => bench.Ril.Reflash(notZip));
                Assert.NotNull(ex.InnerException);
                using (ZipArchive zip = ZipFile.Open(noBuild, ZipArchiveMode.Create))
                    zip.CreateEntry("other.xml");
                ex = Assert.Throws<InvalidPackageException>(() => bench.Ril.Reflash(noBuild));
                Assert.Null(ex.InnerException);
            }
            finally
            {
                File.Delete(notZip);
                File.Delete(noBuild);
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => bench.Ril.Reflash(0xF5, 0xFE, Bench.Sample));
            Assert.Throws<ArgumentOutOfRangeException>(() => bench.Ril.Reflash(0x100, 0x10, Bench.Sample));
            // Six errors in all: not connected, not found, two invalid packages and two
            // out-of-range addresses. Each raised one ERROR user message and no ReflashMessage.
            Assert.Empty(bench.Steps);
            Assert.Equal(6, bench.Messages.Count(m => m.MessageSeverity == Severity.ERROR));
        }

        [Fact]
        public void CancelFromTheHandlerLeavesTheModuleInSoftboot()
        {
            Bench bench = new Bench();
            bench.Ril.Connect(0xF5, 0x10, 1);
            bench.Ril.ReflashMessage += (sender, step) =>
            {
                if (step.State == ReflashState.APPLICATION)
                {
                    Assert.Throws<ReflashInProgressException>(() => bench.Ril.GetSignals());
                    Assert.Throws<ReflashInProgressException>(() => bench.Ril.Connect(0xF5, 0x10, 1));
                    bench.Ril.CancelReflash();
                }
            };
            bench.Ril.Reflash(Bench.Sample);
            // Skip(3) drops the single INITIALIZING, SOFTBOOT and ERASING steps, and the cancel
            // inside the first APPLICATION step leaves CANCELLED as the only step after it.
            Assert.Equal(new[] { ReflashState.APPLICATION, ReflashState.CANCELLED }, bench.Steps.Skip(3).Select(s => s.State));
            Assert.Equal(ConnectionState.DISCONNECTED, bench.Ril.ConnectionState);
            Assert.Equal(Bench.Sample, bench.Ril.PackageFileName);
            bench.Ril.Connect(0xF5, 0x10, 1);
            // Only Module's run service moves it out of SOFTBOOT, so this shows that service was
            // never sent.
            Assert.Equal(ModuleOperatingMode.SOFTBOOT, bench.Ril.ModuleOperatingMode);
        }

        [Fact]
        public void SilentModuleEndsTheReflashWithError()
        {
            Bench bench = new Bench();
            bench.Ril.Connect(0xF5, 0x10, 1);
            // Unlike Connect, a reflash to 0x20, which the module at 0x10 ignores, does not throw.
            // It ends with an ERROR step instead.
            bench.Ril.Reflash(0xF5, 0x20, Bench.Sample);
            Assert.Equal(ReflashState.ERROR, bench.Steps.Last().State);
            Assert.Equal(Severity.ERROR, bench.Steps.Last().MessageSeverity);
            Assert.Contains("did not answer", bench.Steps.Last().Message);
            Assert.Equal(ConnectionState.DISCONNECTED, bench.Ril.ConnectionState);
        }
    }
}
