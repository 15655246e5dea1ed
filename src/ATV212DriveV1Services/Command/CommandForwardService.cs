/*
 * Requests forward rotation by calling SendFwdRevCommand with false inside the usual open, send
 * and release sequence. The single boolean returned is the command result, or false when not
 * connected.
 */
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Command
{
    class CommandForwardService : CommandBaseService
    {
        #region Constants
        /// <summary>
        /// values for command word
        /// </summary>
        private const string SERVICE_ID = "ForwardCommandService";
        private const ushort _CMD_DEFAULT = 0x0000;
        private const ushort _CMD_FORWARD_MASK = 0x0800;
        #endregion
        #region Constructors

        public CommandForwardService(IServiceOwner serviceOwner)
            :
            base("ForwardCommandService", serviceOwner)
        {
        }

        #endregion

        #region Abstract Member Implementation

        protected override object[] DoExecute(params object[] arguments)
        {
            InitCommunication();
            bool isFW = false;
            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    // Passing false clears bit 9 unless F311 is 1 or 2, in which case F311 decides
                    // the direction instead.
                    isFW = SendFwdRevCommand(isFW);
                                        
                }
            }
            ReleaseCommunication();
            return new object[] { isFW };
        }

        #endregion

    }
}
