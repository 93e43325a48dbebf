/*
 * Reflashes a Module through Flash, which is handed the address of a local IClient wrapped around
 * that module, and then checks the result. It also covers a cancel made from the progress callback
 * and Program.Main's exit code when it has no usable package.
 */
using System;
using System.Collections.Generic;
using Raptor;
using RaptorInterfaceLibrary;
using SelviTia.Interfaces;
using Stubs;
using Xunit;

namespace Tests
{
    public class FlashTests
    {
        [Fact]
        public unsafe void FlashLoadsTheSampleThroughTheClient()
        {
            Module module = new Module(0x10, 1, 0);
            IClient client = new IClient(module);
            List<ReflashState> states = new List<ReflashState>();
            // Flash gets a pointer to a stack local, so the using disposes flash while client is
            // still in scope.
            using (Flash flash = new Flash(&client))
                flash.Reflash(0xF5, 0x10, Bench.Sample, (sender, e) => states.Add(e.State));
            Assert.Equal(ReflashState.FINISHED, states[states.Count - 1]);

            // A separate RIL wired to the same module reads back the software ID from the image
            // that Flash wrote.
            RIL ril = new RIL();
            ril.NewProtocolMessage += (sender, frame) => module.Accept(frame);
            module.Reply += (sender, frame) => ril.AcceptProtocolMessage(frame.ID, frame.Extended, frame.Data, frame.MessageLength);
            ril.Connect(0xF5, 0x10, 1);
            Assert.Equal("ARM-APP-1.4.2", ril.SwIdTxt);
        }

        [Fact]
        public unsafe void CancelFromProgressEndsTheReflash()
        {
            IClient client = new IClient(new Module(0x10, 1, 0));
            List<ReflashState> states = new List<ReflashState>();
            using (Flash flash = new Flash(&client))
            {
                flash.Reflash(0xF5, 0x10, Bench.Sample, (sender, e) =>
                {
                    states.Add(e.State);
                    if (e.State == ReflashState.APPLICATION)
                        flash.Cancel();
                });
            }
            Assert.Equal(ReflashState.CANCELLED, states[states.Count - 1]);
            // Only one APPLICATION report means the cancel made inside the first one stopped all
            // further progress.
            Assert.Single(states.FindAll(s => s == ReflashState.APPLICATION));
        }

        [Fact]
        public void StartWithoutAPackageExitsWithOne()
        {
            Assert.Equal(1, Program.Main(new String[0]));
            Assert.Equal(1, Program.Main(new[] { "missing.rpg" }));
        }
    }
}
