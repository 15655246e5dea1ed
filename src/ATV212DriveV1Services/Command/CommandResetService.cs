/*
 * Resets a drive fault only after the user confirms a safety dialog. With communication open, it
 * shows the ResetSafetyWarningId dialog through the function manager. When the answer is "1", it
 * calls SendResetCommand to pulse bit 13 of the command word. Communication is released on every
 * path.
 */
using System;
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;
using DD.FM.Architecture;

namespace ATV212DriveV1Services.Command
{
    [ArchitectureLayer.Architecture.Attributes.DefaultServiceAttribute(true)]
    class CommandResetService : CommandBaseService
    {
        #region Member variables
        /// <summary>
        /// Fetched lazily on the first execution and kept for later ones. While it cannot be found,
        /// no dialog is shown and no reset is sent.
        /// </summary>
        private FunctionsManagerBrick functionManager;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of Reset Service
        /// </summary>
        /// <param name="serviceOwner">takes for parameter the service owner.</param>
        public CommandResetService(IServiceOwner serviceOwner)
            :
            base("ResetCommandService", serviceOwner)
        {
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
                    if (functionManager == null)
                        functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATV212#FunctionModule#FunctionModule.DD.UserFunctions");

                    if (functionManager != null)
                    {
                        object[] dialogresult = functionManager.DisplayComplexDialogBoxNoBorder("ResetSafetyWarningId");
                        if (dialogresult != null)
                        {
                            // Only the first returned element is compared, as text, to "1". Any
                            // other answer, or a null result, leaves vResult false, and nothing is
                            // written.
                            if(dialogresult[0].ToString().Equals("1"))
                                vResult = true;
                        }
                        if (vResult)
                            vResult = SendResetCommand();
                    }
                }
            }
            ReleaseCommunication();
            return new object[] { vResult };
        }

        #endregion
    }



}
