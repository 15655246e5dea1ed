/*
 * Polls the drive's status registers and mirrors them into the environment model's state and
 * command-panel attributes. The constructor resolves the command-state and FCS attributes by path,
 * and Initialize maps each device state name to its value attribute in statusAttributes. When
 * connected and suspendDuringFCS is false, DoExecute reads FD01, F700, FD06 and FD07 through the
 * communication service and passes each successful read to its update method. It then checks F807
 * for the CTRL state and disconnects. EndExecute empties statusAttributes, so the next DoExecute
 * rebuilds it before use.
 */
using System;
using System.Collections.Generic;
using ARCH = ArchitectureLayer.Architecture;
using DD.SysDev.Architecture;
using ATV212CommunicationService;
using ATV212ParameterManager;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ARCH21=ArchitectureLayer.Architecture.Attributes;


namespace ATV212DriveV1Services.StatesSynchro
{
	/// <summary>
	/// Handles lock mode change notifications between the Framework and the application.
	/// </summary>

	[ARCH.Attributes.DefaultService(true)]
	public partial class StatesSynchroDrivev1 : Common.TransfertService
	{
		public const string STATES_SYNCHRO_ACTION_ID = "SynchroStates";

		private const string ENVIRONEMENT_MODEL_ID = "Environment";
		private const string DEVICE_STATES_CONFIG = "DeviceStates";

		private const string MEMO_IN_PROGRESS = "MemoInProgress";
		private const string HIGH_POWER_SUPPLY = "HighPowerSupply";
		private const string MOTOR_RUNNING = "MotorRunning";
		private const string State_Running = "State_Running";
		private const string CommandStop = "Command_Stop";
		private const string CURRENT_INJECTION = "CurrentInjection";
		private const string RUNNING_FORWARD = "RunningForward";
		private const string IN_FAULT = "InFault";
		private const string FAULT_DETAILS = "FaultDetails";
		private const string FAULT_RESET_ALLOWED = "FaultResetAllowed";
		private const string DEVICE_CONTROLED_BY_ANOTHER_PS3 = "DeviceControledByAnotherPS3";
		private const string DEVICE_CONTROLED_BY_PS3 = "DeviceControledByPS3";
		private const string LOCAL_MODE_FORCED = "LocalModeForced";
		private const string READY_FOR_GATING_REQUEST = "ReadyForGatingRequest";
		private const string DISABLE_VOLTA = "NotReadyForGatingRequest_DisableVolta";
		private const string DC_STOP = "NotReadyForGatingRequest_DCStop";
		private const string FAST_STOP = "NotReadyForGatingRequest_FastStop";
		private const string POWER_REMOVAL = "NotReadyForGatingRequest_PowerRemoval";
		private const string VELOCITY = "Velocity";
		private const string LOCAL_STOP = "LocalStop";

		/// <summary>
		/// Maps each DEVICE_STATES name to the value attribute of the parameter with the same name
		/// in the DeviceStates configuration; filled by Initialize and emptied by EndExecute.
		/// </summary>
		private Dictionary<string, ParametersManager.Valorizations.Attributes.IAttribute> statusAttributes;
        private ParametersManager.Valorizations.Attributes.IAttribute faultState;
        private ParametersManager.Valorizations.Attributes.IAttribute stateIsConnected;
        private ParametersManager.Valorizations.Attributes.IAttribute commandDisconnect;
        private ParametersManager.Valorizations.Attributes.IAttribute localForcing;
        private ParametersManager.Valorizations.Attributes.IAttribute stopEnable;
        private ParametersManager.Valorizations.Attributes.IAttribute runAllowed;
		private ParametersManager.Valorizations.Attributes.IAttribute running;
        private ParametersManager.Valorizations.Attributes.IAttribute motorRunning;
		private ParametersManager.Valorizations.Attributes.IAttribute activeAllowed;
        private ParametersManager.Valorizations.Attributes.IAttribute localStop;        
        private ParametersManager.Valorizations.Attributes.IAttribute statusLabel;
        private ParametersManager.Valorizations.Attributes.IAttribute faultLabel;
        private ParametersManager.Valorizations.Attributes.IAttribute resetAllowed;
		/// <summary>
		/// Value attribute of the F700 parameter; cached by UpdateLockStatus and read by the FD06
		/// handling in UpdateOperateIOLIParams.
		/// </summary>
		private ParametersManager.Valorizations.Attributes.IAttribute F700Attrib;
		/// <summary>
		/// Both fcsInProgress and parameterStopAttribute are bound to the suspendDuringFCS value.
		/// While it is true, DoExecute reads no register and GetCTRLParamStatus skips the F807
		/// read.
		/// </summary>
		private ParametersManager.Valorizations.Attributes.BooleanAttribute fcsInProgress;
		private bool IsPowerOn;
        private ParametersManager.Valorizations.Attributes.IAttribute coastStopAllowed;
        private ParametersManager.Valorizations.Attributes.IAttribute stopAllowed;
        private ParametersManager.Valorizations.Attributes.IAttribute motor2Allowed;
        private ParametersManager.Valorizations.Attributes.IAttribute motor2State;
        private ParametersManager.Valorizations.Attributes.IAttribute continueLockedModeAtt;
        private ParametersManager.Valorizations.Attributes.IAttribute ctrlDone;
        private ParametersManager.Valorizations.Attributes.IAttribute fcsDone;
        private ParametersManager.Valorizations.Attributes.BooleanAttribute parameterStopAttribute;
        private ushort F110Value;

		/// <summary>
		/// The 18 state names that Initialize looks up in the DeviceStates configuration; a name
		/// missing there makes Initialize return false but does not stop the other names from being
		/// mapped.
		/// </summary>
		readonly string[] DEVICE_STATES =
			new string[] { MEMO_IN_PROGRESS, HIGH_POWER_SUPPLY,
							MOTOR_RUNNING, CURRENT_INJECTION, RUNNING_FORWARD,
							IN_FAULT, FAULT_DETAILS, FAULT_RESET_ALLOWED,
							DEVICE_CONTROLED_BY_ANOTHER_PS3, DEVICE_CONTROLED_BY_PS3,
							LOCAL_MODE_FORCED, READY_FOR_GATING_REQUEST,
							DISABLE_VOLTA, DC_STOP, FAST_STOP, POWER_REMOVAL,
							VELOCITY, LOCAL_STOP};

        List<ushort> F110Selection = new List<ushort>() { 01, 16, 56, 57, 66, 67, 68, 69, 70, 71 };

		/// <summary>
		/// Constructor for a service
		/// </summary>
		/// <param name="serviceOwner">The DeviceBrick that owns the service</param>
		public StatesSynchroDrivev1(IDeviceBrick serviceOwner): base("StatesSynchro", serviceOwner)
		{
            // A null lookup result is kept as null by the casts, while an attribute of another
            // type makes the cast throw.
            fcsInProgress = (BooleanAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#suspendDuringFCS|ATB#value");
			stateIsConnected = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state");
            commandDisconnect = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#Command_Disconnect|ATB#command.state");
			runAllowed = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_RunAllowed|ATB#command.state");
			stopEnable = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state");
			running = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state");
            motorRunning = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value");
			localForcing = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state");            
            localStop = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalStopActive|ATB#command.state");
            resetAllowed = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_ResetAllowed|ATB#command.state");
            statusLabel = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label");
            faultLabel = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentFaultLabel|ATB#command.label");
			activeAllowed = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_ActiveCommandAllowed|ATB#command.state");
			coastStopAllowed = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_CoastStopAllowed|ATB#command.state");
            stopAllowed = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#Command_Stop|ATB#command.state");
            motor2Allowed = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_Motor2Allowed|ATB#command.state");
            motor2State= systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_Motor2State|ATB#command.state");
            ctrlDone = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#CTRLState|ATB#value");
            fcsDone = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#FCSInProgress|ATB#value");
            parameterStopAttribute= (BooleanAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#suspendDuringFCS|ATB#value");

            statusAttributes = new Dictionary<string, ParametersManager.Valorizations.Attributes.IAttribute>();

            // The result of Initialize is ignored; a state that was not found simply has no entry
            // in statusAttributes.
            Initialize();            
		}

		public override void EndExecute()
		{
			// Emptying the map is what makes the next DoExecute call Initialize again.
			statusAttributes.Clear();

			if (communicationService != null)
				transfertTool.Disconnect();
			
			base.EndExecute();
		}

		private bool Initialize()
		{
			ParametersManager.Valorizations.Attributes.IAttribute attribute;
			ParametersManager.Valorizations.Parameters.IParameter parameter;
			
			IParametersManagerPort parameterManager = systemDevice.ExtraDataParametersManager;
			bool result = false;

			if (parameterManager != null)
			{
				// If the parameter manager or the Environment model is missing, the map stays
				// empty and Initialize is attempted again on every run.
				IModel environmentModel = parameterManager.GetModel(ENVIRONEMENT_MODEL_ID);
				if (environmentModel != null)
				{
					IConfiguration deviceStates = environmentModel.GetConfiguration(DEVICE_STATES_CONFIG);

					faultState = deviceStates.GetParameter(IN_FAULT).GetAttribute("value");

					bool foundAll = true;

					foreach (string param in DEVICE_STATES)
					{
						parameter = deviceStates.GetParameter(param);

						if (parameter != null)
						{
							attribute = parameter.GetAttribute("value");
							// Add throws on a duplicate key, which is why Initialize is only
							// called while the map is empty.
							statusAttributes.Add(param, attribute);
						}
						else
						{
							foundAll = false;
						}
					}

					result = foundAll;
				}
			}

			return result;
		}

		protected override object[] DoExecute(params object[] arguments)
		{
			ushort FD01Status = 0;
			ushort F700Status = 0;
			bool result = false;
			uint uintFD01 = 0, uintF700 = 0;
            ushort Fd06Status = 0;
            ushort Fd07Status = 0;

			// EndExecute clears the state attributes, so each run looks them up again.
			if (statusAttributes.Count == 0)
				Initialize();

			// With no connection, or while suspendDuringFCS is true, the run returns false without
			// touching any attribute.
			if (CheckConStatus() && !fcsInProgress.Value)
			{
				if (communicationService == null)
					transfertTool.GetCommunicationServiceInstance();

				if (communicationService != null)
				{
					result = communicationService.ReadParameter("FD01", ref FD01Status);
                    var F700Read = communicationService.ReadParameter("F700", ref F700Status);
                    var Fd06Read = communicationService.ReadParameter("FD06", ref Fd06Status);
                    var Fd07Read = communicationService.ReadParameter("FD07", ref Fd07Status);

					if (result)
                        uint.TryParse(FD01Status.ToString(), out uintFD01);

					if (result)
						UpdateStatus(uintFD01);

                    // F700 is applied before FD06, so the FD06 edit-function check in
                    // UpdateOperateIOLIParams sees this run's F700 value.
                    if (F700Read)
                    {
                        uint.TryParse(F700Status.ToString(), out uintF700);
                        UpdateLockStatus(uintF700);
                    }

                    if(Fd06Read)
                    {
                       UpdateOperateIOLIParams("FD06", Fd06Status);
                    }

                    if(Fd07Read)
                    {
                        UpdateOperateIOLIParams("FD07", Fd07Status);
                    }

                    // Its result is ignored: the run reports true once the reads were attempted,
                    // whatever their outcome, and then disconnects.
                    GetCTRLParamStatus();
                    result = true;
					transfertTool.Disconnect();
					return new object[] { result };
				}

				result = true;
			}

			return new object[] { result };
		}

		private void UpdateOperateIOLIParams(string paramID, ushort paramValue)
		{
			// Each parameter of OperateIOLIParameters stands for one bit of a register. SourcePath
			// names the register (FD06 or FD07), CodeValue gives the bit position, and RegisterBit
			// receives that bit's state.
			ParametersManager.Valorizations.Groups.IGroup operateDriveGroup = ATV212ParamMng.GetGroup("OperateIOLIParameters");

            if (operateDriveGroup != null)
            {
                foreach (ParametersManager.Valorizations.Parameters.IParameter param in operateDriveGroup.GetParameters())
                {
                    ParametersManager.Valorizations.Attributes.IAttribute paramID_Attrib = param.GetAttribute("SourcePath");
                    if (paramID_Attrib != null && paramID_Attrib.AsString().Equals(paramID))
                    {
                        ParametersManager.Valorizations.Attributes.IAttribute paramRegBit_Attrib = param.GetAttribute("RegisterBit");
                        ParametersManager.Valorizations.Attributes.IAttribute codeValue_Attrib = param.GetAttribute("CodeValue");
                        ParametersManager.Valorizations.Attributes.IAttribute param_Attrib = param.GetAttribute("Value");

                        // Only the first byte of CodeValue is used; it is passed to
                        // BitField.IsTrue as the bit position within the register value.
                        byte bitPosition = codeValue_Attrib.AsBytes()[0];

                        if (paramRegBit_Attrib != null)
						{
							ValuetoEnum(paramRegBit_Attrib, BitField.IsTrue(paramValue, bitPosition));
                        }

                        if (paramID.Equals("FD06"))
                        {
                            if (param_Attrib != null)
                            {
                                // The parameter's own Value, as a hex string, selects an extra
                                // action: "f" drives the status-bar warning and "30" drives
                                // localForcing, while other values only update RegisterBit.
                                switch (param_Attrib.AsHexString())
                                {
                                    case "f":

                                        // The edit-function message is shown only when F700 reads
                                        // as "1" and the bit is set; any other combination clears
                                        // the status bar text and icon.
                                        if (F700Attrib != null && F700Attrib.AsHexString().Equals("1"))
                                        {
											bool ParameterEditVal = BitField.IsTrue(paramValue, bitPosition);
											string ParameterEdit = string.Empty;
											if (ParameterEditVal == true)
											{
												ParameterEdit = "Param Edit Function is activated, Editing of parameters is possible from drive only";
												UpdateStatusBar(ParameterEdit, @"Bitmaps\xp176.ico");
											}
											else
											{
												UpdateStatusBar("", @"Bitmaps\emptyIcon.png");
											}
                                        }
                                        else
                                        {
                                            UpdateStatusBar("", @"Bitmaps\emptyIcon.png");
                                        }
                                        break;

                                    case "30":

                                        bool localForceYes = BitField.IsTrue(paramValue, bitPosition);
										ChangeState(localForcing, localForceYes);
                                        break;
                                }
                            }
                        }
                        else if (paramID.Equals("FD07") && param_Attrib != null && param_Attrib.AsHexString().Equals("38"))
                        {

                            bool localForceYes = BitField.IsTrue(paramValue, bitPosition);
							ChangeState(localForcing, localForceYes);
						}
					}
				}
			}
		}

        private void UpdateStatusBar(string message, string infoPath)
        {

			ParametersManager.Valorizations.Attributes.IAttribute paramWrngLabel = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text");
            ParametersManager.Valorizations.Attributes.IAttribute paramWrngIcon = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#icon.Path");

            // The label and icon are written only when both attributes exist, so neither one is
            // changed on its own.
            if (paramWrngLabel != null && paramWrngIcon != null)
            {
			    paramWrngLabel.ChangeFrom(this, message);
                paramWrngIcon.ChangeFrom(this, infoPath);
            }
        }

        private void ValuetoEnum(ParametersManager.Valorizations.Attributes.IAttribute paramAttrib, bool bitHigh)
        {
            paramAttrib.ChangeFrom(this, bitHigh);
        }

        private void UpdateLockStatus(uint F700Status)
        {
        	ParametersManager.Valorizations.Parameters.IParameter F700Param = (ParametersManager.Valorizations.Parameters.IParameter)ATV212ParamMng.GetElementByMnemo("F700");
        	// F700Attrib is refreshed on every successful F700 read and keeps its last value when
        	// the read fails.
        	if(F700Param != null)
        	{
        		F700Attrib = F700Param.GetAttribute("Value");
				if (F700Attrib != null)
				{
					// The decimal text of the register value is stored through the hex setter, so
					// a register value of 1 becomes hex "1", the form the FD06 check compares
					// against.
					F700Attrib.ChangeFromHexString(this, F700Status.ToString());
				}
			}
        }

        private bool GetCTRLParamStatus()
        {
            bool result = false;
            result = CheckConStatus();
            // The F807 read is skipped while suspendDuringFCS is true or when there is no
            // communication service; the protocol timeout is reset before the read.
            if (result && !parameterStopAttribute.Value && communicationService != null)
            {
                ushort CtrlStatus = 0;
                communicationService.ResetProtocolTimeOut();
                if (communicationService.ReadParameter("F807", ref CtrlStatus))
                {
                    result = true;
                    // An F807 value of 1 while connected marks FCS and CTRL as done and updates
                    // the communication parameters. It then switches the command state to
                    // disconnected: Command_Disconnect becomes true and State_IsConnected becomes
                    // false.
                    if (stateIsConnected.AsBoolean() && CtrlStatus == 1)
                    {
                        fcsDone.ChangeFrom(this, true);
                        ctrlDone.ChangeFrom(this, true);
                        transfertTool.UpdateCommParameters(false, true);
                        if (commandDisconnect != null)
                        {
                            commandDisconnect.ChangeFrom(this, true);
                        }
                        if (stateIsConnected != null)
                        {
                            stateIsConnected.ChangeFrom(this, false);
                        }
                    }
                }
            }
            return result;
        }

		private void ChangeAttributeValue(string attributeId, object value)
		{
			// Writes only when the string forms differ, so repeating the same value raises no
			// change; names missing from the map are ignored.
			if (statusAttributes.ContainsKey(attributeId) &&
				statusAttributes[attributeId].AsString() != value.ToString())
			{
				statusAttributes[attributeId].ChangeFrom(this, value);
			}
		}

		private void StatusDisplayForCommandPanel(string state)
		{
			// An empty string leaves the previous label text in place; the same rule holds for the
			// fault label below.
			if (state != string.Empty)
				statusLabel.ChangeFrom(this, state);
		}

		private void FaultDisplayForCommandPanel(string state)
		{
			if (state != string.Empty)
				faultLabel.ChangeFrom(this, state);
		}
	}
}
