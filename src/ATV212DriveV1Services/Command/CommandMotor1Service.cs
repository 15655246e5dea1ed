/*
 * Selects motor 1 by clearing bit 4 of the command word through SendMotorSwitchingCommand, between
 * InitCommunication and ReleaseCommunication. The returned array holds true only when both the
 * read and the write of the command word succeed.
 */
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;
using ParametersManager.Valorizations.Attributes;
using DD.FM.Architecture;

namespace ATV212DriveV1Services.Command
{
    /// <summary>
    /// this class build Write request on CMD word to activate Motor 1
    /// </summary>
    class CommandMotor1Service : CommandBaseService
    {
        #region Constructors

        public CommandMotor1Service(IServiceOwner serviceOwner)
            : 
            base("Motor1CommandService", serviceOwner)
        {
        }

        #endregion

        #region Abstract Member Implementation

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isMotor2 = false;
            InitCommunication();

            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    // isMotor2 is false at this point, so the call always clears the bit; the same
                    // variable then carries the write result.
                    isMotor2 = SendMotorSwitchingCommand(isMotor2);
                }
            }
            ReleaseCommunication();
            return new object[] { isMotor2 };
        }
        #endregion

    }
}
