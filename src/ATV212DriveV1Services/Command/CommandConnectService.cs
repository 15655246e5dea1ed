/*
 * Takes control of the connected drive: after opening communication, it reads F807 and then calls
 * SendCommandActiveReq, which writes F807 and sets bits 14 and 15 of the command word.
 * Communication is released on every path. The single boolean
 * returned reports whether both steps succeeded.
 */
using System;
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Command
{
    /// <summary>
    /// Write the Communication Word then Read it back to make sure the Devices is Connected
    /// </summary>
    class CommandConnectService : CommandBaseService
    {
        #region Constructors
        /// <summary>
        /// Constructor of Connect Service
        /// </summary>
        /// <param name="serviceOwner">Takes for parameter the service owner.</param>
        public CommandConnectService(IServiceOwner serviceOwner)
            :
            base("ConnectCommandService", serviceOwner)
        {
        }
        #endregion
        #region Abstract Member Implementation
        /// <summary>
        /// Do Execute on the Connect Service
        /// </summary>
        /// <param name="arguments">None</param>
        /// <returns>Return one boolean which tell if the Connection is possible or not</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool vResult = false;
            // In the begining, the connection will be established
            InitCommunication();
            if (CheckConStatus())
            {
                if (communicationService != null)
                {
                    //Validate Connection.
                    //Read value of CMI to validate the Refresh on switching On.
                    ushort valueCMI = 0;

                    vResult = transfertTool.ReadParameter("F807", ref valueCMI);
                    if (vResult == false)
                    {
                        ReleaseCommunication();
                        return new object[] { false };
                    }
        
                    // Any non-zero CMI is replaced by 0, so a read of 5 is still written back as
                    // 0. The read itself only decides whether to go on.
                    if (!valueCMI.Equals((ushort)0))
                    {
                        valueCMI = 0;
                    }

                    vResult = SendCommandActiveReq(valueCMI);
                    if (vResult == false)
                    {
                        ReleaseCommunication();
                        return new object[] { false };
                    }
                }
            }
            // Also reached when no communication service was obtained; vResult then stays
            // false.
            ReleaseCommunication();
            return new object[] { vResult };
        }
    }
    #endregion
}
