/*
 * Keeps the command panel's reset-allowed state in step with the device's fault-reset-allowed
 * state. Each execution looks up the environment parameter model. On the first execution it
 * resolves the command panel attribute and caches it. It then copies the current FaultResetAllowed
 * value into that attribute, so the cached attribute and the firstLoop flag are state carried from
 * one execution to the next.
 */
using System;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATV212ParameterManager;
using CommunicationService;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATV212DriveV1Services.Command
{
    class CommandBackgroundService : CommandBaseService
    {
        /// <summary>
        /// Set on the first execution; later executions write through this reference instead of
        /// looking the path up again.
        /// </summary>
        private BooleanAttribute ATBResetCommandAllowed;

        private bool firstLoop = true;

        private const string MDL_ENVIRONMENT_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string DEVICE_MODULE_PROVIDER = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string COMMAND_PANEL_RESET_ALLOWED_ATTRIBUTE_PATH = "MDL#Environment|CFG#CommandStates|PRM#Command.ResetAllowed|ATB#command.state";
        private const string STATE_FAULT_RESET_ALLOWED_ATTRIBUTE_PATH = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#FaultResetAllowed|ATB#value";
        private const string SERVICE_ID = "CommandBackgroundService";

        public CommandBackgroundService(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
        }
        
        protected override object[] DoExecute(params object[] arguments)
        {
            ParametersManagerBrick environmentParameterModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MDL_ENVIRONMENT_PATH);


            ParametersManagerBrick deviceParameterModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(DEVICE_MODULE_PROVIDER);

            // Both paths are environment attributes: the command panel follows the device state.
            if (firstLoop)
            {
                ATBResetCommandAllowed = (BooleanAttribute)environmentParameterModel.GetElement(COMMAND_PANEL_RESET_ALLOWED_ATTRIBUTE_PATH);
                firstLoop = false;
            }
            // Runs on every execution, not only the first, so a change of FaultResetAllowed
            // reaches the panel on the next execution.
            ATBResetCommandAllowed.ChangeFrom(this, environmentParameterModel.GetElement(STATE_FAULT_RESET_ALLOWED_ATTRIBUTE_PATH).AsBoolean());

            bool runInfiniteLoop = true;

            // The result has a single item, the runInfiniteLoop flag, which is always true.
            return new object[] { runInfiniteLoop };
        }
    } //class
} //namespace
