/*
 * Sends a new speed without touching the run state. It reads the set point and multiplies it by 10
 * through GetSpeed, writes that to FA01, and stores the set point back through SetSpeed, all
 * between InitCommunication and ReleaseCommunication.
 */
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Command;
using DD.FM.Architecture;

namespace ATV212DriveV1Services.Command
{
    class CommandValueService : CommandBaseService
    {
        #region Constants
        /// <summary>
        /// values for command word
        /// </summary>
        private const string SERVICE_ID = "CommandValueService";
        #endregion
        #region Constructors

        public CommandValueService(IServiceOwner serviceOwner)
            :
            base("CommandValueService", serviceOwner)
        {
        }

        #endregion

        #region Abstract Member Implementation

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isFW = false;
            InitCommunication();

            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    ushort cmdVal;
                    cmdVal = GetSpeed();
                    // Example: a set point of 25 writes 250, and the attribute is rewritten as
                    // 25.0 even when the write fails.
                    isFW = WriteFREQCommand(cmdVal);
                    SetSpeed(cmdVal);
                }
            }
            ReleaseCommunication();
            return new object[] { isFW };
        }

        #endregion

    }
}
