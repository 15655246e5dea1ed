/*
 * Stops the motor only when the running-state attribute is true, by clearing bit 10 of the command
 * word through SendRunStopCommand; otherwise it returns false without writing. Here the connection
 * check comes before InitCommunication, and ReleaseCommunication follows whenever that check
 * passes.
 */
using System;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ATV212DriveV1Services.Common;
using ParametersManager.Valorizations.Attributes;

namespace ATV212DriveV1Services.Command
{
    class CommandStopService : CommandBaseService
    {
        #region Constructors
        /// <summary>
        /// Constructor of the Stop Command
        /// </summary>
        /// <param name="serviceOwner">The service owner</param>
        public CommandStopService(IServiceOwner serviceOwner)
            : 
            base("StopCommandService", serviceOwner)
        {
            SetLiBit();
        }

        private IAttribute localStop;
        /// <summary>
        /// Fetches the local-stop-active attribute once, only while the field is still null; the
        /// constructor calls it.
        /// </summary>
        private void SetLiBit()
        {
            if (localStop == null)
                localStop = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalStopActive|ATB#command.state");
        }
        #endregion

        #region Abstract Member Implementation

        protected override object[] DoExecute(params object[] arguments)
        {
            bool vOperationResult = false;
            if (CheckConStatus())
            {
                InitCommunication();
                // The running state comes from the extra-data attributes rather than from a drive
                // parameter, and it is read again on each execution.
                bool vOperationIsRunning = ((IAttribute)systemDevice.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state")).AsBoolean();

                if (vOperationIsRunning)
                {
                    vOperationResult = SendRunStopCommand(false);
                }

                ReleaseCommunication();

            }
            return new object[] { vOperationResult };
        }

        #endregion
        
    }
}
