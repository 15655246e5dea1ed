/*
 * Shared base of every command service: a subclass's DoExecute calls InitCommunication, then one
 * or more Send helpers, then ReleaseCommunication. Most helpers read the command word FA00 and
 * change single bits with CommandUtilities.SetBit. They then write the word back through
 * WriteCommand, so bits set by earlier commands survive later ones. The constructor looks up four
 * attributes that the helpers share: the forward, reverse and motor-2 states and the F311 label,
 * whose changes drive the forward and reverse attributes. GetSpeed and SetSpeed move the speed
 * between a set-point attribute and FA01 with a factor of 10.
 */
using System;
using System.Text;
using DD.SysDev.Architecture;
using ArchitectureLayer.Services;
using System.Threading;
using DD.FM.Architecture;
using ParametersManager.Valorizations.Attributes;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Command
{
    /// <summary>
    /// BaseClass of command services
    /// </summary>
    abstract class CommandBaseService : TransfertService
    {
        /// <summary>
        /// Details Command in reverse
        /// </summary>
        internal IAttribute commandReverse;

        /// <summary>
        /// Details Command in forward
        /// </summary>
        internal IAttribute commandForward;

        /// <summary>
        /// Motor-2-allowed state attribute; SendCommandActiveReq sets it to false each time control
        /// is taken.
        /// </summary>
        internal IAttribute commandMotor2;

        /// <summary>
        /// Represents attribute with value of F311
        /// </summary>
        internal IAttribute stateF311;

        //String service id used to class command services which are toolboxed call these class to Read / Write on communication parameters on device side (Virtual)
        protected const string _ConnectedDataId = "ConnectedData";
        #region Constructor
        //initialize attributes
        protected CommandBaseService(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, (IDeviceBrick)serviceOwner)
        {
            // Each lookup runs once per service instance, so every subclass holds its own
            // references. A path that is not found leaves the field null, which the Send helpers
            // check before use.
            commandForward = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#Command_Forward|ATB#command.state");
            commandReverse = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#Command_Reverse|ATB#command.state");
            stateF311 = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_F311State|ATB#command.label");
            commandMotor2 = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_Motor2Allowed|ATB#command.state");

            // The handler is attached only when the F311 attribute exists. It keeps the forward
            // and reverse attributes in step with F311 even while no service is executing.
            if (stateF311 != null)
            {
                stateF311.ValueChanged += new IAttributeValueChangedHandler(stateF311_ValueChanged);
            }

        }

        /// <summary>
        /// Maps the F311 label to a direction: "2" sets the reverse attribute to true, "1" sets the
        /// forward attribute to true, and any other text changes nothing. Only the matching
        /// attribute is set; the other one is not cleared here.
        /// </summary>
        private void stateF311_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute.AsString().Equals("2"))
            {
                commandReverse.ChangeFrom(this, true);
            }
            else if (attribute.AsString().Equals("1"))
            {
                commandForward.ChangeFrom(this, true);
            }
        }

        #endregion
        #region Connection
        /// <summary>
        /// Tries to get communication instance if not found
        /// Works only if there is not any device connected
        /// </summary>
        /// <returns>true if connection is established</returns>
        public bool InitCommunication()
        {
            // The communication instance is only requested when the connection check passes and
            // none is held yet. The return reads communicationService after that attempt, so it is
            // false whenever the device is not connected.
            if (CheckConStatus())
            {
                if (communicationService == null)
                {
                    transfertTool.GetCommunicationServiceInstance();
                }
            }
            return communicationService != null;
        }


        #region Common

        /// <summary>
        /// Ends the current executed service if connection was done
        /// Invokes EndExecute()
        /// </summary>
        public void ReleaseCommunication()
        {
            // Disconnect is skipped when no communication service was obtained, but EndExecute
            // runs in every case, so the execution is closed even after a failed
            // InitCommunication.
            if (communicationService != null)
            {
                transfertTool.Disconnect();
            }
            EndExecute();
        }
        #endregion
        #endregion
        #region Read/Write

        /// <summary>
        /// Writes value to F807, the same parameter SendInhibitFaultCommand reads back as CMI; the
        /// flags match WriteParam.
        /// </summary>
        protected bool WriteParamCMI(ushort value)
        {
            return transfertTool.WriteParameter("F807", value, false, false);
        }
        /// <summary>
        /// Writes on command word and command to execute action
        /// </summary>
        /// <param name="paramName">Signature of parameter</param>
        /// <param name="value">new value</param>
        /// <returns>true if write was done</returns>
        protected bool WriteParam(string paramName, ushort value)
        {
            return transfertTool.WriteParameter(paramName, value, false, false);
        }

        /// <summary>
        /// Parses a decimal string and sends it as the command word. Text that is not a whole
        /// number from 0 to 65535 fails the parse, leaves decbytes null and returns false without
        /// any write. The byte round trip returns the parsed value unchanged, e.g. "1024" becomes
        /// 1024 (bit 10).
        /// </summary>
        protected bool WriteCommand(string value)
        {
            bool isOkToWrite = false;
            ushort parsedValue = 0;
            byte[] decbytes = null;

            if (UInt16.TryParse(value, out parsedValue))
            {
                decbytes = BitConverter.GetBytes(parsedValue);
            }
            if (decbytes != null)
            {
                ushort convertedValue = BitConverter.ToUInt16(decbytes, 0);
                isOkToWrite = WriteCommand(convertedValue);
            }

            return isOkToWrite;
        }

        /// <summary>
        /// Every command-word helper goes through here, so FA00 is always written with the first
        /// flag true, unlike the plain parameter writes.
        /// </summary>
        protected bool WriteCommand(ushort value)
        {
            return transfertTool.WriteParameter("FA00", value, true, false);
        }
        /// <summary>
        /// Writes the already scaled value from GetSpeed to FA01, with the same flags as the
        /// command word.
        /// </summary>
        protected bool WriteFREQCommand(ushort value)
        {
            return transfertTool.WriteParameter("FA01", value, true, false);
        }
        #endregion

        #region Update

        /// <summary>
        /// Turns the set-point attribute into the value sent to FA01 by multiplying it by 10: a set
        /// point of 50 returns 500. When the device or the attribute is missing, 0 is returned.
        /// </summary>
        protected ushort GetSpeed()
        {
            ushort CmdVal = 0;
            if (systemDevice != null)
            {
                IAttribute CmdValSetPoint = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#Command_Value|ATB#command.value");

                if (CmdValSetPoint != null)
                {
                    double SpdScale = 10;
                    SpdScale = CmdValSetPoint.AsDouble() * SpdScale;
                    // Going through the text form means a product above 65535 fails TryParse,
                    // which sets CmdVal to 0. For example, 7000 times 10 = 70000 gives 0.
                    UInt16.TryParse(SpdScale.ToString(), out CmdVal);
                }
            }
            return CmdVal;
        }

        /// <summary>
        /// Inverse of GetSpeed: divides by 10 and stores the result as a double, so 500 becomes
        /// 50.0 in the set-point attribute. Nothing happens when the device or the attribute is
        /// missing.
        /// </summary>
        protected void SetSpeed(ushort speed)
        {
            if (systemDevice != null)
            {
                IAttribute CmdValSetPoint = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#Command_Value|ATB#command.value");

                if (CmdValSetPoint != null)
                {
                    double SpdScale = 10;
                    SpdScale = speed / SpdScale;
                    CmdValSetPoint.ChangeFrom(this, SpdScale);
                }
            }
        }

        /// <summary>
        /// Gives control back. The command word is built from zero, not from the value read, so
        /// both writes send 0: the first with bit 10 cleared, the second with bits 14 and 15
        /// cleared. Only after both succeed are the comm parameters updated and F400 set to 0. The
        /// F400 write does not affect the return value.
        /// </summary>
        protected bool SendCommandInactiveReq()
        {
            bool isOkToWrite = false;
            ushort command = 0;
            ushort cMIVal = 0;

            isOkToWrite = transfertTool.ReadParameter("F807", ref cMIVal);
            command = CommandUtilities.SetBit(command, ConstantATV212.CMD_RUNBIT, false);
            isOkToWrite = WriteCommand(command);
            if (isOkToWrite)
            {
                command = CommandUtilities.SetBit(command, ConstantATV212.CMD_CBIT, false);
                command = CommandUtilities.SetBit(command, ConstantATV212.CMD_FBIT, false);
                isOkToWrite = WriteCommand(command);

                if (isOkToWrite)
                {
                    ///Disable MBComm Parameters check timer
                    transfertTool.UpdateCommParameters(false, true);
                    WriteParam("F400", 0);
                }
            }
            return isOkToWrite;
        }

        /// <summary>
        /// Takes control: clears the motor-2 attribute, writes valCMI to F807, then writes a word
        /// holding only bits 14 and 15 (0xC000 = 49152). The comm parameter update runs whether or
        /// not F807 succeeded. The command word is sent only after F807 succeeds, and the
        /// run-command state goes false only after both writes succeed.
        /// </summary>
        protected bool SendCommandActiveReq(ushort valCMI)
        {
            bool isOkToWrite = false;
            ushort command = 0;

            if (commandMotor2 != null)
            {
                commandMotor2.ChangeFrom(this, false);
            }

            command = CommandUtilities.SetBit(command, ConstantATV212.CMD_CBIT, true);
            command = CommandUtilities.SetBit(command, ConstantATV212.CMD_FBIT, true);
            isOkToWrite = WriteParam("F807", valCMI);
            ///Enable MBComm Parameters check timer
            transfertTool.UpdateCommParameters(true, false);
            if (isOkToWrite)
            {
                isOkToWrite = WriteCommand(command);
                if (isOkToWrite)
                {
                    SetRunCommandEnabled(false);
                }
            }
            return isOkToWrite;
        }

        /// <summary>
        /// Starts (cmd true) or stops (cmd false) by rewriting bit 10 of the current command word.
        /// A failed read returns false before anything is written.
        /// </summary>
        protected bool SendRunStopCommand(bool cmd)
        {
            ushort commandWord = 0;

            bool isSuccessfulyRead = transfertTool.ReadParameter("FA00", ref commandWord);

            if (isSuccessfulyRead == false)
            {
                return false;
            }

            // When bits 14 and 15 are both clear, they are set and the protocol timeout is reset,
            // so a run or stop also takes control. Example: a read of 0 becomes 0xC400 for run; a
            // read of 0xC400 becomes 0xC000 for stop.
            if (CommandUtilities.GetBit(commandWord, ConstantATV212.CMD_CBIT) == false && CommandUtilities.GetBit(commandWord, ConstantATV212.CMD_FBIT) == false)
            {
                commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_CBIT, true);
                commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FBIT, true);

                ///Reset the Timer on FA00 Reception count.
                transfertTool.ResetProtocolTimeout();

            }
            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_RUNBIT, cmd);

            // The same word is written twice, and only the second result is kept.
            isSuccessfulyRead = WriteCommand(commandWord);
            isSuccessfulyRead = WriteCommand(commandWord);

            // The run-command state follows cmd even when the writes failed.
            SetRunCommandEnabled(cmd);
            if (isSuccessfulyRead == false)
            {
                return false;
            }

            return isSuccessfulyRead;
        }

        /// <summary>
        /// Looks up the run-command-enabled attribute on every call and sets it to cmd; a missing
        /// attribute is ignored.
        /// </summary>
        private void SetRunCommandEnabled(bool cmd)
        {
            IAttribute runCommandEnabled = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state");

            if (runCommandEnabled != null)
            {
                runCommandEnabled.ChangeFrom(this, cmd);
            }
        }

        /// <summary>
        /// Sets bit 9 of the command word for direction, with F311 taking priority over cmd. F311 =
        /// 1 clears bit 9 and marks forward; F311 = 2 sets it and marks reverse; any other value
        /// follows cmd (true sets it). If F311 cannot be read, or the matching attribute is null,
        /// bit 9 keeps its read value and the word is still written. Example: FA00 = 0xC400, F311 =
        /// 0 and cmd true give 0xC600.
        /// </summary>
        protected bool SendFwdRevCommand(bool cmd)
        {
            ushort commandWord = 0;

            bool isSuccessfulyRead = false;
            isSuccessfulyRead = transfertTool.ReadParameter("FA00", ref commandWord);
            if (isSuccessfulyRead == false)
            {
                return false;
            }

            if (isSuccessfulyRead)
            {
                ushort F311Value = 0;
                if (transfertTool.ReadParameter("F311", ref F311Value))
                {
                    if (F311Value.Equals((ushort)1))
                    {
                        if (commandForward != null)
                        {
                            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FWDREVCMD, false);
                            commandForward.ChangeFrom(this, true);
                        }
                    }
                    else if (F311Value.Equals((ushort)2))
                    {
                        if (commandReverse != null)
                        {
                            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FWDREVCMD, true);
                            commandReverse.ChangeFrom(this, true);
                        }

                    }
                    else if (cmd)
                    {
                        commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FWDREVCMD, true);
                    }
                    else
                    {
                        commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FWDREVCMD, false);
                    }
                }
            }

            isSuccessfulyRead = WriteCommand(commandWord);
            if (isSuccessfulyRead == false)
            {
                return false;
            }
            return isSuccessfulyRead;
        }

        /// <summary>
        /// Pulses bit 13 as a fault reset. From a word read as 0xC400, the first write sends 0xE000
        /// (bit 10 cleared, bit 13 set) and the second sends 0xC000. Only the second write decides
        /// the result, and a failed FA00 read returns false before either write.
        /// </summary>
        protected bool SendResetCommand()
        {
            ushort commandWord = 0;

            if (transfertTool.ReadParameter("FA00", ref commandWord) == false)
            {
                return false;
            }

            //1: Valider la commande
            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_RUNBIT, false);
            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FAULTRESET, true);
            WriteCommand(commandWord);

            //2: Remettre le bit a zero
            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_FAULTRESET, false);
            bool vResult = WriteCommand(commandWord);

            //Update Value
            SetRunCommandEnabled(false);
            // The 100 ms pause blocks the calling thread between the reset pulse and the protocol
            // timeout reset.
            Thread.Sleep(100);
            ///Reset the Timer on FA00 Reception count.
            transfertTool.ResetProtocolTimeout();
            return vResult;
        }


        /// <summary>
        /// Clears bit 10 and sets bit 11 in the current word, e.g. 0xC400 becomes 0xC800. Returns
        /// false if the read or the write fails.
        /// </summary>
        protected bool SendFreewheelCommand()
        {
            ushort commandWord = 0;

            bool isSuccessfulyRead = transfertTool.ReadParameter("FA00", ref commandWord);

            if (isSuccessfulyRead == false)
            {
                return false;
            }
            //Validate command
            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_RUNBIT, false);
            commandWord = CommandUtilities.SetBit(commandWord, ConstantATV212.CMD_COASTSTOP, true);
            isSuccessfulyRead = WriteCommand(commandWord);
            if (isSuccessfulyRead == false)
            {
                return false;
            }
            return isSuccessfulyRead;
        }
        /// <summary>
        /// Activate or Deactivate the Inhibit Mode.
        /// </summary>
        /// <param name="active">if true CMI b11 would be activated, deactivated otherwise.</param>
        /// <returns>Return true in case of succesfully command, false otherwise</returns>
        protected bool SendInhibitFaultCommand(bool active)
        {
            // Reads CMI, changes only bit 11 (0x0800), writes the word to F807 and reads CMI
            // again. The result is true only when all three calls succeed and the read-back bit
            // equals active.
            bool isOk;
            ushort CMI = 0;
            //Read actual value
            isOk = transfertTool.ReadParameter("CMI", ref CMI);
            if (!isOk)
            {
                return false;
            }
            //Set inhibit bit b11
            CMI = CommandUtilities.SetBit(CMI, ConstantATV212.CMI_FAULT_INHIBITION, active);
            //Write new value
            isOk = WriteParam("F807", CMI);
            if (!isOk)
            {
                return false;
            }
            //Check now
            isOk = transfertTool.ReadParameter("CMI", ref CMI);
            if (!isOk)
            {
                return false;
            }
            //Verify if the bit was written correctly
            if (CommandUtilities.GetBit(CMI, ConstantATV212.CMI_FAULT_INHIBITION) != active)
            {
                isOk = false;
            }
            return isOk;
        }

        /// <summary>
        /// sends motor switching value on command word
        /// </summary>
        /// <param name="cmd">true to select motor 2, false for motor 1</param>
        protected bool SendMotorSwitchingCommand(bool cmd)
        {
            // Selects the motor through bit 4 (0x0010) of the current word: 0xC000 becomes 0xC010
            // for motor 2 and stays 0xC000 for motor 1. Returns false if the read or the write
            // fails.
            bool isSuccessfulyRead = false;

            ushort commandWord = 0;

            isSuccessfulyRead = transfertTool.ReadParameter("FA00", ref commandWord);
            if (isSuccessfulyRead == false)
            {
                return false;
            }

            commandWord = CommandUtilities.SetBit(commandWord, 4, cmd);
            isSuccessfulyRead = WriteCommand(commandWord);
            if (isSuccessfulyRead == false)
            {
                return false;
            }

            return isSuccessfulyRead;
        }
        #endregion

    }
}
