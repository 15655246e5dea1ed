/*
 * Writes raw values into the drive's registers through the host's indexer, runs the monitoring,
 * state-synchronisation and motor-running services on a connected host, then reads the results
 * back as attribute text. The model values F702, F701 and vLv change how raw readings are
 * displayed, and the FCS suspension flag freezes them. The last test starts and stops monitoring
 * through the protocol stub, including while the test itself holds the protocol lock.
 */
using System.Threading;
using ATV212DriveV1Services.Monitoring;
using ATV212Example;
using DD.ProtMgr.Architecture;
using Xunit;

namespace ATV212DriveV1Services.Tests
{
    /// <summary>
    /// Monitoring, faults and state synchronisation, run through the host as the example joins it.
    /// </summary>
    public class MonitoringTests
    {
        /// <summary>
        /// Filled with the model's configuration (RAM, COP or IOLI), the parameter and the
        /// attribute, for example MDL#DeviceParameters|CFG#COP|PRM#FD00|ATB#DisplayedValue.
        /// </summary>
        private const string PARAMETER = "MDL#DeviceParameters|CFG#{0}|PRM#{1}|ATB#{2}";
        private const string DEVICE_STATE = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#{0}|ATB#value";
        private const string COMMAND_STATE = "MDL#Environment|CFG#ATVCommandState|PRM#{0}|ATB#command.state";
        private const string STATUS_LABEL = "MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label";

        private static string Get(Host host, string format, params object[] names)
        {
            return host.Attribute(string.Format(format, names)).AsString();
        }

        private static void SetModel(Host host, string parameter, string value)
        {
            CommandTests.Set(host, string.Format(PARAMETER, "RAM", parameter, "Value"), value);
        }

        [Fact]
        public void MonitoringScalesValuesAndReadsFaults()
        {
            Host host = CommandTests.Online();
            host["FD00"] = 1234;
            host["FE03"] = 50;
            host["FE04"] = 100;
            host["FC90"] = 5;
            host["FE10"] = 7;
            // With these model values, readings show differently from MonitoringRules: FD00 = 1234
            // shows 617 with no unit, FE03 = 50 shows 10 A and FE04 = 100 shows 400 V.
            SetModel(host, "F702", "5000");
            SetModel(host, "F701", "1");
            SetModel(host, "vLv", "400");
            host.Run("Monitoring");

            Assert.Equal("617", Get(host, PARAMETER, "COP", "FD00", "DisplayedValue"));
            Assert.Equal("", Get(host, PARAMETER, "COP", "FD00", "UnitLabel"));
            Assert.Equal("10", Get(host, PARAMETER, "COP", "FE03", "DisplayedValue"));
            Assert.Equal("A", Get(host, PARAMETER, "COP", "FE03", "UnitLabel"));
            Assert.Equal("400", Get(host, PARAMETER, "COP", "FE04", "DisplayedValue"));
            Assert.Equal("V", Get(host, PARAMETER, "COP", "FE04", "UnitLabel"));
            // With FC90 at 5, the status entry FC90:5 is 1 and FC90:1 is 0; FE10 is copied as is.
            Assert.Equal("1", Get(host, PARAMETER, "RAM", "FC90:5", "Status"));
            Assert.Equal("0", Get(host, PARAMETER, "RAM", "FC90:1", "Status"));
            Assert.Equal("7", Get(host, PARAMETER, "RAM", "FE10", "Value"));
        }

        [Fact]
        public void MonitoringRules()
        {
            Host host = CommandTests.Online();
            host["FD00"] = 1234;
            host["FE04"] = 100;
            host["FC90"] = 5;
            host.Run("Monitoring");
            // With the default model, FD00 = 1234 shows as 12.34 Hz and FE04 = 100 as 100 %.
            Assert.Equal("12.34", Get(host, PARAMETER, "COP", "FD00", "DisplayedValue"));
            Assert.Equal("Hz", Get(host, PARAMETER, "COP", "FD00", "UnitLabel"));
            Assert.Equal("100", Get(host, PARAMETER, "COP", "FE04", "DisplayedValue"));
            Assert.Equal("%", Get(host, PARAMETER, "COP", "FE04", "UnitLabel"));

            // F701 at 1 turns FE04 = 100 into 200. FC90 at 7 still marks FC90:5, while FC90 at 0
            // clears it.
            SetModel(host, "F701", "1");
            host["FC90"] = 7;
            host.Run("Monitoring");
            Assert.Equal("200", Get(host, PARAMETER, "COP", "FE04", "DisplayedValue"));
            Assert.Equal("1", Get(host, PARAMETER, "RAM", "FC90:5", "Status"));

            host["FC90"] = 0;
            host.Run("Monitoring");
            Assert.Equal("0", Get(host, PARAMETER, "RAM", "FC90:5", "Status"));

            // The FF40 mnemonic is cleared before a fresh monitor is built; run twice, that
            // monitor is still expected to mark FC90:5 for FC90 = 5.
            CommandTests.Set(host, string.Format(PARAMETER, "RAM", "FF40", "Mnemo"), "");
            MonitoreParametersDriveV1 withoutFF4 = new MonitoreParametersDriveV1(host.Device);
            host["FC90"] = 5;
            withoutFF4.Execute();
            withoutFF4.Execute();
            Assert.Equal("1", Get(host, PARAMETER, "RAM", "FC90:5", "Status"));

            // While suspendDuringFCS is true, monitoring leaves the display as it was: FD00
            // changes to 1 but still shows 12.34.
            CommandTests.Set(host, "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#suspendDuringFCS|ATB#value", "True");
            host["FD00"] = 1;
            host.Run("Monitoring");
            Assert.Equal("12.34", Get(host, PARAMETER, "COP", "FD00", "DisplayedValue"));
        }

        [Fact]
        public void StatesSynchroDecodesTheDriveStates()
        {
            Host host = CommandTests.Online();
            // FD01 = 0x0610 has bits 4, 9 and 10 set. Together with F700, FD06 and FD07, the test
            // expects a running, motor-2, run-allowed drive labelled RUN, with local forcing
            // active and a warning shown.
            host["FD01"] = 0x0610;
            host["F700"] = 1;
            host["FD06"] = 0x0200;
            host["FD07"] = 0x0008;
            Assert.Equal(true, host.Run("StatesSynchro")[0]);
            Assert.Equal("True", Get(host, DEVICE_STATE, "MotorRunning"));
            Assert.Equal("False", Get(host, DEVICE_STATE, "RunningForward"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "State_Running"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "Command_Stop"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "State_Motor2State"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "State_RunAllowed"));
            Assert.Equal("True", Get(host, DEVICE_STATE, "ReadyForGatingRequest"));
            Assert.Equal("RUN", host.Attribute(STATUS_LABEL).AsString());
            Assert.Equal("1", Get(host, PARAMETER, "RAM", "F700", "Value"));
            Assert.Equal("True", Get(host, PARAMETER, "IOLI", "LI_ParameterEdit", "RegisterBit"));
            Assert.NotEqual("", host.Attribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text").AsString());
            Assert.Equal("True", Get(host, COMMAND_STATE, "State_LocalForcingActive"));

            // FD01 = 0xD081 has bits 0, 7, 12, 14 and 15 set and is expected to give a fault with
            // every listed stop state. F807 at 1, with State_IsConnected set first, lets the test
            // see synchronisation clear that state and select Command_Disconnect.
            host["FD01"] = 0xD081;
            host["F807"] = 1;
            CommandTests.Set(host, string.Format(COMMAND_STATE, "State_IsConnected"), "True");
            host.Run("StatesSynchro");
            foreach (string state in new[] { "InFault", "FaultResetAllowed", "CurrentInjection", "NotReadyForGatingRequest_DCStop", "NotReadyForGatingRequest_FastStop", "LocalStop", "LocalModeForced" })
            {
                Assert.Equal("True", Get(host, DEVICE_STATE, state));
            }
            Assert.Equal("False", Get(host, DEVICE_STATE, "MotorRunning"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "State_ResetAllowed"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "State_LocalStopActive"));
            Assert.Equal("False", Get(host, COMMAND_STATE, "State_RunAllowed"));
            Assert.Equal("FAULT", host.Attribute(STATUS_LABEL).AsString());
            Assert.Equal("False", Get(host, COMMAND_STATE, "State_IsConnected"));
            Assert.Equal("True", Get(host, COMMAND_STATE, "Command_Disconnect"));
        }

        [Fact]
        public void StatesSynchroWhileOfflineChangesNothing()
        {
            Host host = new Host();
            // Offline, the service returns false and leaves the states and the status label as
            // they were, whatever FD01 holds.
            host["FD01"] = 0x0401;
            Assert.Equal(false, host.Run("StatesSynchro")[0]);
            Assert.Equal("False", Get(host, DEVICE_STATE, "InFault"));
            Assert.Equal("False", Get(host, DEVICE_STATE, "MotorRunning"));
            Assert.Equal("", host.Attribute(STATUS_LABEL).AsString());
        }

        [Fact]
        public void MotorRunningStateSwitchesReadOnly()
        {
            Host host = CommandTests.Online();
            // MotorRunning true makes F311 and F701 read-only; false makes F311 editable again.
            CommandTests.Set(host, string.Format(DEVICE_STATE, "MotorRunning"), "True");
            Assert.Equal(true, host.Run("MotorRunningService")[0]);
            Assert.True(host.Parameters.GetParameter("F311").GetAttribute("Value").GetProperty("ReadOnly").AsBoolean());
            Assert.True(host.Parameters.GetParameter("F701").GetAttribute("Value").GetProperty("ReadOnly").AsBoolean());

            CommandTests.Set(host, string.Format(DEVICE_STATE, "MotorRunning"), "False");
            host.Run("MotorRunningService");
            Assert.False(host.Parameters.GetParameter("F311").GetAttribute("Value").GetProperty("ReadOnly").AsBoolean());
        }

        [Fact]
        public void OperateMonitoringOpensAndClosesTheDriveMonitoring()
        {
            Host host = CommandTests.Online();
            // Cast to the stub class to reach IsMonitoring, which the port interface does not
            // declare.
            ProtocolsManager protocols = (ProtocolsManager)host.Device.ProtocolsManager;
            Assert.Equal(true, host.Run("OperateMonitoringServiceLauncher", "true")[0]);
            // Opening is polled for up to 50 × 20 ms, one second, because the test lets it finish
            // after the launcher returns; closing is checked at once.
            for (int i = 0; i < 50 && !protocols.IsMonitoring("MonitoreParameters"); i++)
            {
                Thread.Sleep(20);
            }
            Assert.True(protocols.IsMonitoring("MonitoreParameters"));

            Assert.Equal(true, host.Run("OperateMonitoringServiceLauncher", "false")[0]);
            Assert.False(protocols.IsMonitoring("MonitoreParameters"));

            // The test thread now holds the lock, for which the stub's LockProtocol waits 5000 ms.
            // Sleeping 5500 ms outlasts such a wait, and monitoring must still open within two
            // seconds after the release.
            Assert.True(protocols.LockProtocol());
            Assert.Equal(true, host.Run("OperateMonitoringServiceLauncher", "true")[0]);
            Thread.Sleep(5500);
            // ReleaseProtocolLock exits the Monitor only on the thread that entered it, so it has
            // to be called here, on the test thread.
            protocols.ReleaseProtocolLock();
            for (int i = 0; i < 100 && !protocols.IsMonitoring("MonitoreParameters"); i++)
            {
                Thread.Sleep(20);
            }
            Assert.True(protocols.IsMonitoring("MonitoreParameters"));
            Assert.Equal(true, host.Run("OperateMonitoringServiceLauncher", "false")[0]);
        }
    }
}
