/*
 * Writes the drive configuration from the PC to the device as a guarded sequence. DoExecute shows
 * the download warning and the operation label and obtains a communication service when none
 * exists. It refuses the download when a read of FD01 shows the run bit set or a read of F700
 * returns 1. Otherwise it runs ProtectionUnlock over the device tree, downloads each model's
 * ModbusSL_DownloadDevice group with all its subgroups, shows a failure dialog if any part failed,
 * and calls ProtectionRelock. A finally block disconnects whenever a service instance exists,
 * stepping the status from disconnecting to disconnected, and the status-bar texts and progress
 * are then reset.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;
using ATV212DriveV1Services.Properties;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ATV212CommunicationService;

namespace ATV212DriveV1Services.Download
{
    /// <summary>
    /// This service is used to  download the configuration parameters from the PC to the device(Transfer configuration).
    /// </summary>
    [DefaultService(true)]
    public class DownloadDrivev1 : Common.TransfertService
    {

        #region private members
        /// <summary>
        /// Path of the parameter-manager brick whose ConnexionStatus attribute DoExecute steps
        /// during connect and disconnect.
        /// </summary>
        private const string BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        internal const string MOTOR_RUNNING_STATE = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";

        /// <summary>
        /// Function Manager Instance
        /// </summary>
        readonly FunctionsManagerBrick functionManager;
        /// <summary>
        /// Title passed to each group download and to the failure dialog.
        /// </summary>
        const string progressTitle = "Downloading parameters...";
        private IAttribute motorRunningAttribute;
        private IAttribute lockAttrib;
        /// <summary>
        /// Set on each lock check from the ATV212ParamMng catalogue; null when F700 is not found.
        /// </summary>
        private IParameter paramF700;
       #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public DownloadDrivev1(IDeviceBrick serviceOwner)
            : base("DownloadDevice", serviceOwner)
        {            
            // Fetched once at construction from the kernel's element provider and read-only
            // afterwards.
            functionManager = serviceOwner.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATV212#FunctionModule#FunctionModule.DD.UserFunctions");
        }

        /// <summary>
        /// Checks for condition.
        /// </summary>
        /// <returns></returns>
        private bool CheckForMotorRunningCondition()
        {
            // Returns true only when FD01 is read successfully and its FD01_RUNSTOP bit is set; a
            // failed read counts as not running, so on its own it does not block a download.
            UInt16 commandWord = 0;
            bool motorRunningState = false;

            // check for motor running condition;
            motorRunningState = transfertTool.ReadParameter(@"FD01", ref commandWord);
            if (motorRunningState)
            {
                motorRunningState = GetBit(commandWord, ConstantATV212.FD01_RUNSTOP);
            }
            return motorRunningState;

        }

        /// <summary>
        /// Returns the status of specific bit in the given word
        /// </summary>
        /// <param name="commandWord"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool GetBit(UInt16 commandWord, int index)
        {
            bool bit = false;
            // BitConverter gives the two bytes in machine byte order, so on little-endian hardware
            // bit index i is bit i of the word; for example, 0x0004 has index 2 set.
            BitArray bitArray = new BitArray(BitConverter.GetBytes(commandWord));
            // An index greater than the 16 available bits yields false without reading.
            if (bitArray.Count >= index)
            {
                bit = bitArray.Get(index);
            }
            return bit;
        }

        /// <summary>
        /// Checks the device lock status.
        /// </summary>
        /// <returns></returns>
        private bool CheckForDeviceLockStatus()
        {
            bool CheckForDevicelocked = false;
            ushort param = 0;
            // F700 is looked up afresh on each call.
            this.paramF700 = ATV212ParamMng.GetParameter("F700");
            if (this.paramF700 != null)
            {
                //save Current Drive Parameter Value inorder to check DeviceLock Status
                string CurrentParameterValue = this.paramF700.GetAttribute("Value").AsString();

                // After this read the saved Value is restored, so the check leaves the model's
                // F700 value unchanged. The read's success flag is overwritten below; only the
                // value read counts.
                CheckForDevicelocked = transfertTool.ReadParameter(this.paramF700, ref param);

                //Reset the attribute value to old saved attribute value;
                this.paramF700.GetAttribute("Value").ChangeFromString(this, CurrentParameterValue);
            }

            // Only a value of exactly 1 means locked, so 0 or 2 does not. When F700 is missing or
            // the read leaves param at 0, the drive counts as unlocked.
            if (param == 1)
            {
                CheckForDevicelocked = true;
            }
            else
            {
                CheckForDevicelocked = false;
            }

            return CheckForDevicelocked;
        }
        #endregion
        #region Service Handling
        /// <summary>
        /// Writes each model's ModbusSL_DownloadDevice group, with its subgroups, to the drive. Refused
        /// while the motor runs or the drive is locked.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool complete = false;

            currentOperationLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text");
            warningLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text");
            warningLabelAttribute.ChangeFromString(this, Resources.Download_Warning);
            currentOperationLabelAttribute.ChangeFromString(this, Resources.DownloadParameters);
            progressBarValueAttribute = (Int16Attribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value");

            ParametersManagerBrick brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);
            IAttribute connexionState = brick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");

            // The status is stepped to connected after the instance request, without checking that
            // an instance was obtained.
            if (communicationService == null)
            {
                ChangeState(connexionState, ConstantATV212.CONNECTING_STATE);
                transfertTool.GetCommunicationServiceInstance();
                ChangeState(connexionState, ConstantATV212.CONNECTED_STATE);
            }

            try
            {
                // || short-circuits: when the motor is running, F700 is not read.
                if (CheckForMotorRunningCondition() || CheckForDeviceLockStatus())
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.USER_ERROR, Resources.ERROR_DOWNLOAD_REFUSED);
                }
                else
                {
                    // Unlock must report success as a bool true in element 0; a null, empty or
                    // false result skips the download and raises ERROR_CANNOT_UNLOCK.
                    object[] result = ProtectionUnlock(device, (int)ConstantATV212.CurrentAction.Download);
                    if ((result != null) && (result.Length != 0) && (bool)result[0])
                    {
                        complete = true;
                        // complete starts true and is ANDed with each model's result, so a model
                        // without the group leaves it unchanged, and having no matching group at
                        // all reports success.
                        foreach (IModel model in device.ParametersManager.GetModels())
                        {
                            IGroup downloadGroup = model.GetGroup("ModbusSL_DownloadDevice");
                            if (downloadGroup != null)
                            {
                                complete &= LaunchDownloadFromGroups(downloadGroup);
                            }
                        }
                        if (!complete)
                        {
                            // The dialog appears only on failure; a successful download shows
                            // nothing here.
                            DisplayModalDialogBox(progressTitle, new object[] { false });
                        }
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ErrorLevel.USER_ERROR, Resources.ERROR_CANNOT_UNLOCK);
                    }
                    // Relock runs whether or not the unlock and the download succeeded.
                    ProtectionRelock(device);
                }
            }
            finally
            {
                // Runs even if the download throws; the status-bar reset below does not run in
                // that case.
                if (communicationService != null)
                {
                    ChangeState(connexionState, ConstantATV212.DISCONNECTING_STATE);
                    transfertTool.Disconnect();
                    ChangeState(connexionState, ConstantATV212.DISCONNECTED_STATE);
                }
            }

            // Reached on every path without an exception, including a refused download, whose
            // result stays false.
            currentOperationLabelAttribute.ChangeFromString(this, string.Empty);
            progressBarValueAttribute.ChangeFromString(this, "0");
            warningLabelAttribute.ChangeFromString(this, string.Empty);

            return new object[] { complete };
        }

        /// <summary>
        /// Downloads a group, then each of its subgroups.
        /// </summary>
        private bool LaunchDownloadFromGroups(IGroup group)
        {
            // The parent group is written before its subgroups. &= does not short-circuit, so
            // every subgroup is still attempted after a failure, and a failure anywhere in the
            // tree makes the result false.
            bool complete = transfertTool.LaunchDownloadFromGroup(group, progressTitle);
            foreach (IGroup subGroup in group.GetSubgroups())
            {
                complete &= LaunchDownloadFromGroups(subGroup);
            }
            return complete;
        }
        #endregion


    }

 
}   
