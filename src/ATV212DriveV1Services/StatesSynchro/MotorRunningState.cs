/*
 * Keeps the parameters of the MotorRunning_State group in the DeviceParameters model read-only
 * while the environment's MotorRunning state is true, and writable otherwise. When the connection
 * check passes, DoExecute finds and caches the group, reads MotorRunning and rewrites each
 * ReadOnly property that differs, with the ReadyForGatingRequest state attribute raised while the
 * changes are made.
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
using ARCH21=ArchitectureLayer.Architecture.Attributes;


namespace ATV212DriveV1Services.StatesSynchro
{
    public class MotorRunningState : Common.TransfertService
    {
        private const string MODEL_DEVICE_PARAMETERS = "DeviceParameters";
        private ParametersManager.Valorizations.Groups.IGroup motorRunningGroup;
		/// <summary>
		/// Ids of group parameters whose ReadOnly property is left untouched; filled once by the
		/// constructor.
		/// </summary>
		private List<string> exclusionParamList;

        /// <summary>
        /// Constructor for a service
        /// </summary>
        /// <param name="serviceOwner">The DeviceBrick that owns the service</param>
        public MotorRunningState(IDeviceBrick serviceOwner) : base("MotorRunningService", serviceOwner)
        {
			InitializeExclusionList();
        }


        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false when the connection check fails or the group cannot be found, so the
            // caller can tell that no update was made.
            object[] result = new object[] { false };

            if (CheckConStatus())
            {
                // The group is cached after the first successful lookup; a failed lookup leaves
                // the field null, and the lookup is tried again on the next run.
                if (motorRunningGroup == null)
                    motorRunningGroup = GetMotorRunningGroup();

                if (motorRunningGroup == null)
                    return result;

                // The motor running flag is passed straight through as the read-only value, so a
                // running motor makes the parameters read-only.
                UpdateReadWriteState(GetMotorRunningState());
                result[0] = true;
            }

            return result;
        }
        
       
        /// <summary>
        /// Get Motor Running Group from Parameter manager
        /// </summary>
        /// <returns>Motor Running Group</returns>
		private ParametersManager.Valorizations.Groups.IGroup GetMotorRunningGroup()
		{
            return device.ParametersManager.GetModel(MODEL_DEVICE_PARAMETERS).GetGroup("MotorRunning_State");
		}

        /// <summary>
        /// Read motor Running state from environment
        /// </summary>
        private bool GetMotorRunningState()
        {
            // A missing MotorRunning attribute counts as not running, which leaves the parameters
            // writable.
            bool state = false;
            ParametersManager.Valorizations.Attributes.IAttribute attribute = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value");
            if (attribute != null)
            {
                state = attribute.AsBoolean();
            }
            return state;
        }

        private void InitializeExclusionList()
        {
            exclusionParamList = new List<string>() { "" };
        }
        


        private void UpdateReadWriteState(bool IsReadOnly)
        {
            IList<ParametersManager.Valorizations.Parameters.IParameter> parameterList = motorRunningGroup.GetParameters();

            ParametersManager.Valorizations.Attributes.IAttribute attribute = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#ReadyForGatingRequest|ATB#value");
            if (attribute != null)
            {
                // ReadyForGatingRequest is set true before any ReadOnly change and reset to false
                // after the loop; if that attribute is missing, no parameter is changed.
                attribute.ChangeFrom(this, true);

                foreach (ParametersManager.Valorizations.Parameters.IParameter param in parameterList)
                {
                    if (!exclusionParamList.Contains(param.Id))
                    {
                        ParametersManager.Valorizations.Attributes.IAttribute attributeReadOnly = param.GetAttribute("Value").GetProperty("ReadOnly");
                        // Only properties whose string form differs from the target ("True" or
                        // "False") are written, so a run with no state change raises no change
                        // notifications.
                        if (attributeReadOnly != null && !attributeReadOnly.AsString().Equals(IsReadOnly.ToString()))
                        {
                            attributeReadOnly.ChangeFromString(this, IsReadOnly.ToString());
                        }
                    }
                }

                attribute.ChangeFrom(this, false);
            }
        }
    }

}
