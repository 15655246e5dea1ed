/*
 * Runs the README session end to end and checks the bit helpers on the command word. The assembly
 * attribute runs all tests one at a time, so the static DialogShown hook in DialogTests never sees
 * another test's dialog.
 */
using ATV212DriveV1Services.Command;
using ATV212Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ATV212DriveV1Services.Tests
{
    public class HostTests
    {
        public const string COMMAND_VALUE = "MDL#Environment|CFG#ATVCommandState|PRM#Command_Value|ATB#command.value";

        /// <summary>
        /// The README's session: connect, take control and run at a set point of 50.
        /// </summary>
        [Fact]
        public void ConnectTakeControlAndRun()
        {
            Host host = new Host();
            Assert.Equal(true, host.Run("BeforeConnectedMode")[0]);
            Assert.Equal(true, host.Run("ConnectCommandService")[0]);
            host.Attribute(COMMAND_VALUE).ChangeFromString(host, "50");
            Assert.Equal(true, host.Run("RunCommandService")[0]);

            Assert.Equal(0, host["F807"]);
            Assert.Equal(0xC400, host["FA00"]);
            // The set point of 50 reaches FA01 as 500.
            Assert.Equal(500, host["FA01"]);
        }

        [Fact]
        public void CommandWordBits()
        {
            Assert.Equal(0x0400, CommandUtilities.SetBit(0, 10, true));
            Assert.Equal(0xC000, CommandUtilities.SetBit(0xC400, 10, false));
            Assert.Equal(0xC400, CommandUtilities.SetBit(0xC400, 10, true));
            Assert.True(CommandUtilities.GetBit(0xC000, 15));
            Assert.False(CommandUtilities.GetBit(0xC000, 10));
            Assert.True(BitField.IsTrue((ushort)0x8001, 15));
            // A 16-bit value has only bits 0 to 15, so asking for bit 16 of 0x8001 gives false.
            Assert.False(BitField.IsTrue((ushort)0x8001, 16));
            Assert.True(BitField.IsFalse(0x0400u, 9));
        }
    }
}
