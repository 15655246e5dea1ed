/*
 * Shared identifiers for the command services. The service id strings match those passed to the
 * base constructor by the connect, disconnect, run, stop and reset services. The class also holds
 * two CtrL parameter paths, two MBADDRESS register values, and bit indexes with their run, stop,
 * reset and self-test values.
 */
namespace ATV212DriveV1Services.Command
{
    public class CommandConstants
    {
        internal const string CONNECT_COMMAND_SERVICE_ID = "ConnectCommandService";
        internal const string DISCONNECT_COMMAND_SERVICE_ID = "DisconnectCommandService";
        internal const string RUN_COMMAND_SERVICE_ID = "RunCommandService";
        internal const string STOP_COMMAND_SERVICE_ID = "StopCommandService";
        internal const string RESET_COMMAND_SERVICE_ID = "ResetCommandService";
        internal const string PARAM_CtrL_Path = "MDL#DeviceParameters|CFG#COP|PRM#CtrL";
        internal const string PARAM_CtrL_VALUE = "MDL#DeviceParameters|CFG#COP|PRM#CtrL|ATB#Value";
        //Mot. enable Read/Write (Fieldbus), Speed ref (Fieldbus)
        internal const ushort MBADDRESS_CONTROL_COMMAND = 0x010C;
        //Mot. enable Read/Write (Fieldbus), Mot. speed (Fieldbus)
        internal const ushort MBADDRESS_CONTROL_REGISTER = 0x02F0;

        /// <summary>
        /// Bit indexes count from the least significant bit, so d3 is 0x0008 and d5 is 0x0020.
        /// </summary>
        internal const int d0_RUN_STOP_INDEX = 0;//Run(1-true if run command executed)/Stop(0-false if stop command executed)
        internal const int d3_FAULT_RESET_INDEX = 3; //Fault Reset (1-true if fault reset enabled)
        internal const int d5_SELF_TEST_INDEX = 5;//Self Test (1-true if device executes self-test)
        internal const bool RUN_BIT = true;
        internal const bool STOP_BIT = false;
        internal const bool RESET_BIT = true;
        internal const bool SELFTEST_BIT = true;
    }
}
