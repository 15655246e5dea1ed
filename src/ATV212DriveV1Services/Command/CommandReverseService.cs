/*
 * Requests reverse rotation by calling SendFwdRevCommand with true between InitCommunication and
 * ReleaseCommunication.
 */
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Command
{
    class CommandReverseService : CommandBaseService
    {
        #region Constants
        /// <summary>
        /// values for command word
        /// </summary>
        private const string SERVICE_ID = "ReverseCommandService";
        private const ushort _CMD_DEFAULT = 0x0000;
        private const ushort _CMD_REVERSE_MASK = 0x0800;
        #endregion
        #region Constructors

        public CommandReverseService(IServiceOwner serviceOwner)
            :
            base("ReverseCommandService", serviceOwner)
        {
        }

        #endregion

        #region Abstract Member Implementation

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isRV = false;
            InitCommunication();

            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    // Passing true sets bit 9 unless F311 is 1 or 2, in which case F311 decides.
                    // isRV holds the write result.
                    isRV = SendFwdRevCommand(true);

                }
            }
            ReleaseCommunication();
            return new object[] { isRV };
        }

        #endregion
    }
}
