/*
 * Hands control back to the drive. Once communication is open, it sends SendCommandInactiveReq,
 * which writes a zero command word, and only if that worked writes 1 to F807 through
 * WriteParamCMI. The returned boolean reflects the inactive request alone. Communication is
 * released on every path.
 */
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Command
{
    /// <summary>
    /// Write and Read the communication word with the value zero to make sure the Device is Disconnected
    /// </summary>
    class CommandDisconnectService : CommandBaseService
    {
        #region Constructors
        /// <summary>
        /// Constructor of Disconnect Service
        /// </summary>
        /// <param name="serviceOwner">Takes for parameter the service owner.</param>
        public CommandDisconnectService(IServiceOwner serviceOwner)
            : base("DisconnectCommandService", serviceOwner)
        {
        }
        #endregion

        #region Override Member Implementatoin
        /// <summary>
        /// Do Execut of the Disconnect Service
        /// </summary>
        /// <param name="arguments">No Arguments</param>
        /// <returns>Return one boolean which tell if the Disconnection is possible or not</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool vResult = false;

            InitCommunication();

            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    //Disconnect.
                    vResult = SendCommandInactiveReq();
                    //reset to default a command enable.

                    //Set communication setting to auto.
                    if (vResult)
                    {
                        // The result of this write is not checked, so a failure here still returns
                        // true.
                        WriteParamCMI(1);
                    }
                }
            }
            ReleaseCommunication();
            return new object[] { vResult };
        }
        #endregion
    }
}
