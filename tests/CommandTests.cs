/*
 * Exercises the connection and command services through Host.Run, whose result array carries the
 * service's outcome as its first element, and checks the values the host's indexer gives for FA00,
 * FA01 and F807 afterwards. Online runs BeforeConnectedMode and Connected then takes control, so
 * most tests start from a command word of 0xC000. Set changes an attribute from its text form and
 * fails the test at once if the change is refused.
 */
using System.Collections.Generic;
using ATV212Example;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace ATV212DriveV1Services.Tests
{
    /// <summary>
    /// Connection and command panel, run through the host as the example joins it.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Path of the connection status text, which goes CONNECTING then ONLINE on a connection
        /// and is OFFLINE when the connection fails or ends.
        /// </summary>
        public const string CONNEXION_STATUS = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        public const string CONNEXION_ID = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#DeviceConnexionId|PRM#connexionId|ATB#value";
        /// <summary>
        /// Format for the command-panel states; State fills {0} with a parameter name such as
        /// State_Running.
        /// </summary>
        private const string STATE = "MDL#Environment|CFG#ATVCommandState|PRM#{0}|ATB#command.state";

        /// <summary>
        /// A host connected to the drive.
        /// </summary>
        internal static Host Online()
        {
            Host host = new Host();
            Assert.Equal(true, host.Run("BeforeConnectedMode")[0]);
            return host;
        }

        /// <summary>
        /// A host connected and in control: FA00 = 0xC000.
        /// </summary>
        internal static Host Connected()
        {
            Host host = Online();
            Assert.Equal(true, host.Run("ConnectCommandService")[0]);
            return host;
        }

        internal static void Set(Host host, string path, string value)
        {
            // Asserting the result makes a refused change fail here, at setup, rather than as a
            // later, confusing failure.
            Assert.True(host.Attribute(path).ChangeFromString(host, value));
        }

        private static string State(string parameter)
        {
            return string.Format(STATE, parameter);
        }

        [Fact]
        public void BeforeConnectedModeConnectsAndStoresTheConnection()
        {
            Host host = new Host();
            List<string> steps = new List<string>();
            // Each change of the status is recorded in order, so the test sees the intermediate
            // CONNECTING step and not just the final value.
            host.Attribute(CONNEXION_STATUS).ValueChanged += (sender, attribute) => steps.Add(attribute.AsString());

            Assert.Equal(true, host.Run("BeforeConnectedMode")[0]);
            Assert.Equal(new[] { "CONNECTING", "ONLINE" }, steps);
            Assert.NotEqual("", host.Attribute(CONNEXION_ID).AsString());
            Assert.True(host.Device.FunctionManager.IsEnabled("StoreConfService"));
            Assert.True(host.Device.FunctionManager.IsEnabled("RestoreConfService"));
        }

        [Fact]
        public void BeforeConnectedModeFails()
        {
            // Host built with 2; the test expects the connection to fail, the status to stay
            // OFFLINE and Synchronized to stay 0.
            Host wrongAddress = new Host(2);
            Assert.Equal(false, wrongAddress.Run("BeforeConnectedMode")[0]);
            Assert.Equal("OFFLINE", wrongAddress.Attribute(CONNEXION_STATUS).AsString());
            Assert.Equal("0", wrongAddress.Attribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value").AsString());

            Host downgraded = new Host();
            // Downgraded communication in download-only mode: the connection service is expected
            // to refuse, record exactly one error and store no connection id.
            Set(downgraded, "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value", "True");
            Set(downgraded, "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value", ConstantATV212.MODE_DOWNLOAD_ONLY);
            Assert.Equal(false, downgraded.Run("BeforeConnectedMode")[0]);
            Assert.Single(downgraded.Kernel.ServicesManager.Errors);
            Assert.Equal("", downgraded.Attribute(CONNEXION_ID).AsString());
        }

        [Fact]
        public void AfterConnectedModeDisconnects()
        {
            Host host = Connected();
            // A warning is set first so the test can see AfterConnectedMode clear it.
            Set(host, "MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text", "warning");

            Assert.Equal(true, host.Run("AfterConnectedMode")[0]);
            Assert.Equal("", host.Attribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text").AsString());
            Assert.Equal("", host.Attribute(CONNEXION_ID).AsString());
            Assert.True(host.Attribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#MessageStates|PRM#ProtectionRelock|ATB#value").AsBoolean());
            Assert.Equal("OFFLINE", host.Attribute(CONNEXION_STATUS).AsString());
            Assert.False(host.Device.FunctionManager.IsEnabled("StoreConfService"));
        }

        [Fact]
        public void TakeAndGiveBackControl()
        {
            Host host = Connected();
            // While in control, F807 reads 0 and FA00 has bits 15 and 14 set (0xC000); giving
            // control back clears FA00 and sets F807 to 1.
            Assert.Equal(0, host["F807"]);
            Assert.Equal(0xC000, host["FA00"]);

            Assert.Equal(true, host.Run("DisconnectCommandService")[0]);
            Assert.Equal(0, host["FA00"]);
            Assert.Equal(1, host["F807"]);
        }

        [Fact]
        public void RunTakesControlWhenBits14And15AreClear()
        {
            Host host = Connected();
            // Clearing FA00 drops the control bits, and the timeout flag is raised. The test then
            // shows Run restoring bits 15 and 14, adding bit 10 (0xC000 + 0x0400 = 0xC400) and
            // resetting the flag.
            host["FA00"] = 0;
            host.Device.ProtocolsManager.SetTimeoutFlag(true);

            Assert.Equal(true, host.Run("RunCommandService")[0]);
            Assert.Equal(0xC400, host["FA00"]);
            Assert.False(host.Device.ProtocolsManager.TimeoutFlag);
            Assert.True(host.Attribute(State("State_RunCommandEnabled")).AsBoolean());
        }

        [Fact]
        public void StopOnlyWhileRunning()
        {
            Host host = Connected();
            // With bit 10 set but State_Running false, Stop is refused and FA00 keeps 0xC400; once
            // State_Running is true, Stop clears bit 10 and leaves 0xC000.
            host["FA00"] = 0xC400;
            Assert.Equal(false, host.Run("StopCommandService")[0]);
            Assert.Equal(0xC400, host["FA00"]);

            Set(host, State("State_Running"), "True");
            Assert.Equal(true, host.Run("StopCommandService")[0]);
            Assert.Equal(0xC000, host["FA00"]);
        }

        [Fact]
        public void DirectionFollowsF311BeforeTheRequest()
        {
            Host host = Connected();
            // Reverse sets bit 9 (0xC000 + 0x0200 = 0xC200) and Forward clears it.
            Assert.Equal(true, host.Run("ReverseCommandService")[0]);
            Assert.Equal(0xC200, host["FA00"]);
            Assert.Equal(true, host.Run("ForwardCommandService")[0]);
            Assert.Equal(0xC000, host["FA00"]);

            // With F311 at 2, a Forward request still gives bit 9 and selects Command_Reverse;
            // with F311 at 1, a Reverse request gives 0xC000 and selects Command_Forward.
            host["F311"] = 2;
            Assert.Equal(true, host.Run("ForwardCommandService")[0]);
            Assert.Equal(0xC200, host["FA00"]);
            Assert.True(host.Attribute(State("Command_Reverse")).AsBoolean());

            host["F311"] = 1;
            Assert.Equal(true, host.Run("ReverseCommandService")[0]);
            Assert.Equal(0xC000, host["FA00"]);
            Assert.True(host.Attribute(State("Command_Forward")).AsBoolean());
        }

        [Fact]
        public void MotorSelection()
        {
            Host host = Connected();
            // Motor 2 sets bit 4 (0xC010) and motor 1 clears it.
            Assert.Equal(true, host.Run("Motor2CommandService")[0]);
            Assert.Equal(0xC010, host["FA00"]);
            Assert.Equal(true, host.Run("Motor1CommandService")[0]);
            Assert.Equal(0xC000, host["FA00"]);
        }

        [Fact]
        public void SpeedSetPoint()
        {
            Host host = Connected();
            // A set point of 25 lands in FA01 as 250, ten times the entered value, while the
            // attribute keeps 25; 7000 is expected to leave FA01 at 0.
            Set(host, HostTests.COMMAND_VALUE, "25");
            Assert.Equal(true, host.Run("CommandValueService")[0]);
            Assert.Equal(250, host["FA01"]);
            Assert.Equal("25", host.Attribute(HostTests.COMMAND_VALUE).AsString());

            Set(host, HostTests.COMMAND_VALUE, "7000");
            Assert.Equal(true, host.Run("CommandValueService")[0]);
            Assert.Equal(0, host["FA01"]);
        }

        [Fact]
        public void BackgroundServiceCopiesFaultResetAllowed()
        {
            // The host is not connected here; the background service is still expected to copy
            // FaultResetAllowed into Command.ResetAllowed, both for true and for false.
            Host host = new Host();
            const string resetAllowed = "MDL#Environment|CFG#CommandStates|PRM#Command.ResetAllowed|ATB#command.state";
            Set(host, "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#FaultResetAllowed|ATB#value", "True");
            Assert.Equal(true, host.Run("CommandBackgroundService")[0]);
            Assert.True(host.Attribute(resetAllowed).AsBoolean());

            Set(host, "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#FaultResetAllowed|ATB#value", "False");
            Assert.Equal(true, host.Run("CommandBackgroundService")[0]);
            Assert.False(host.Attribute(resetAllowed).AsBoolean());
        }

        [Fact]
        public void EveryCommandRefusesWhileNotOnline()
        {
            Host host = new Host();
            // FA00 is preset to 0x1234 and State_Running is set, so any write by a command, Stop
            // included, would change the registers. All ten commands must return false and leave
            // FA00, FA01 and F807 as they were.
            host["FA00"] = 0x1234;
            Set(host, State("State_Running"), "True");
            foreach (string command in new[] { "ConnectCommandService", "DisconnectCommandService", "RunCommandService", "StopCommandService", "ForwardCommandService", "ReverseCommandService", "Motor1CommandService", "Motor2CommandService", "CommandValueService", "ResetCommandService" })
            {
                Assert.Equal(false, host.Run(command)[0]);
            }
            Assert.Equal(0x1234, host["FA00"]);
            Assert.Equal(0, host["FA01"]);
            Assert.Equal(0, host["F807"]);
        }
    }
}
