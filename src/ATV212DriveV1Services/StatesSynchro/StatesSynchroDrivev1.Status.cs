/*
 * Turns one FD01 status word into the device's state flags and command-panel attributes. Each flag
 * comes from one bit, and several attributes and states take the same flag, so they always change
 * together.
 */
namespace ATV212DriveV1Services.StatesSynchro
{
	public partial class StatesSynchroDrivev1
	{
		/// <summary>
		/// Decodes the status word FD01 into the device states and the command panel's attributes.
		/// </summary>
		/// <param name="FD01Status">Value of FD01</param>
		private void UpdateStatus(uint FD01Status)
		{
			// When the fault bit is set, it also allows a fault reset and, further down, withholds
			// the run permission.
			bool inFault = BitField.IsTrue(FD01Status, ConstantATV212.FD01_FLSTATE);
			bool isRunning = BitField.IsTrue(FD01Status, ConstantATV212.FD01_RUNSTOP);
			bool dcBraking = BitField.IsTrue(FD01Status, ConstantATV212.FD01_DCBRAKING);
			bool isLocalStop = BitField.IsTrue(FD01Status, ConstantATV212.FD01_STANDBY);

			ChangeAttributeValue(IN_FAULT, inFault);
			ChangeAttributeValue(FAULT_RESET_ALLOWED, inFault);
			ChangeState(resetAllowed, inFault);

			ChangeAttributeValue(MOTOR_RUNNING, isRunning);
			ChangeState(running, isRunning);
			ChangeState(stopAllowed, isRunning);
			// Reads true only while running with FWDREVCMD clear, so a stopped motor reads false
			// whatever that bit holds.
			ChangeAttributeValue(RUNNING_FORWARD, isRunning && !BitField.IsTrue(FD01Status, ConstantATV212.FD01_FWDREVCMD));

			ChangeAttributeValue(CURRENT_INJECTION, dcBraking);
			ChangeAttributeValue(DC_STOP, dcBraking);
			ChangeAttributeValue(FAST_STOP, BitField.IsTrue(FD01Status, ConstantATV212.FD01_ESTOP));

			ChangeAttributeValue(LOCAL_STOP, isLocalStop);
			ChangeState(localStop, isLocalStop);
			ChangeAttributeValue(LOCAL_MODE_FORCED, BitField.IsTrue(FD01Status, ConstantATV212.FD01_LOCREMSTATUS));
			ChangeState(motor2State, BitField.IsTrue(FD01Status, ConstantATV212.FD01_MOTORSELECTION));

			// Needs both no fault and no standby; for example, fault clear with standby set gives
			// false.
			ChangeAttributeValue(READY_FOR_GATING_REQUEST, !inFault && !isLocalStop);
			ChangeState(runAllowed, !inFault && !isLocalStop);

			// Fault comes first, so a word with both the fault and run bits set shows FAULT.
			StatusDisplayForCommandPanel(inFault ? "FAULT" : (isRunning ? "RUN" : "STOP"));
		}
	}
}
