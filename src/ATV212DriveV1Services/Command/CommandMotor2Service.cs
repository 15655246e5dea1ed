/*
 * Selects motor 2 by setting bit 4 of the command word through SendMotorSwitchingCommand, between
 * InitCommunication and ReleaseCommunication. The returned boolean is the read-and-write result,
 * or false when the connection check fails or no communication service is available.
 */
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Command
{
     /// <summary>
    /// this class build Write request on CMD word to activate Motor 2
    /// </summary>
    class CommandMotor2Service : CommandBaseService
    {
        #region Constructors

        public CommandMotor2Service(IServiceOwner serviceOwner)
            :
            base("Motor2CommandService", serviceOwner)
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
                    isMotor2 = SendMotorSwitchingCommand(true);
                }
            }
            ReleaseCommunication();
            return new object[] { isMotor2 };
        }

        #endregion

    }
}
