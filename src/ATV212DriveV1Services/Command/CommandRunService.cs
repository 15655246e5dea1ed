/*
 * Starts the motor at the current speed set point. The constructor fetches the function manager
 * and the fault and local-stop attributes. Each execution refuses to run and shows the LocalStop
 * dialog when either state is true. Otherwise it reads the set point scaled by 10, sends the run
 * command on bit 10, writes the scaled value to FA01 and stores the set point back. Communication
 * is released on both the refusal and the normal path.
 */
using System;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ATV212DriveV1Services.Common;
using ParametersManager.Valorizations.Attributes;
using DD.FM.Architecture;

namespace ATV212DriveV1Services.Command
{
    class CommandRunService : CommandBaseService
    {
        #region Constructors
        /// <summary>
        /// Constructor of RunCommand Service.
        /// </summary>
        /// <param name="serviceOwner">the service owner.</param>
        public CommandRunService(IServiceOwner serviceOwner)
            :
            base("RunCommandService", serviceOwner)
        {
            functionManager = systemDevice.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATV212#FunctionModule#FunctionModule.DD.UserFunctions");
            SetFaultAttribute();
        }

        private IAttribute faultAttribute;
        private IAttribute localStopAtt;
        private readonly FunctionsManagerBrick functionManager;

        /// <summary>
        /// Looks up any attribute still missing, so a later execution can find one that was absent
        /// at construction. The result depends only on the fault attribute.
        /// </summary>
        private bool SetFaultAttribute()
        {
            if(faultAttribute == null)
                faultAttribute = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#InFault|ATB#value");

            if(localStopAtt == null)
                localStopAtt = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#LocalStop|ATB#value");

            if (faultAttribute == null)
                return false;

            return true;
        }
        #endregion

        #region Abstract Member Implementation

        protected override object[] DoExecute(params object[] arguments)
        {
            bool vResult = false;
            InitCommunication();
            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    if (SetFaultAttribute())
                    {
                        // This check runs only when the fault attribute exists. A true fault or
                        // local-stop value ends the execution with false before any command is
                        // sent.
                        if (faultAttribute.AsObject().Equals(true) || (localStopAtt != null && (localStopAtt.AsObject()).Equals(true)))
                        {
                            functionManager.DisplayComplexDialogBox("LocalStop", false);
                            ReleaseCommunication();
                            return new object[] { false };
                        }
                    }

                    ushort cmdVal;
                    cmdVal = GetSpeed();

                    vResult = SendRunStopCommand(true);
                    // vResult is true only when both the run command and the FA01 write succeed.
                    // Example: a set point of 50 sends 500 to FA01, and SetSpeed stores 50.0 back.
                    vResult = WriteFREQCommand(cmdVal) && vResult;
                    SetSpeed(cmdVal);
                }
            }
            ReleaseCommunication();
            return new object[] { vResult };
        }
        #endregion        

    }
}
