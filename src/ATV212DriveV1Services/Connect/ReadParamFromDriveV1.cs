/*
 * Synchronous service registered as ReadSynchronizedParameter. It reads one parameter from the
 * drive into its Value, opening a communication service through the inherited transfer tool when
 * none is held, and disconnecting after every execution.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture.Attributes;
using ATV212DriveV1Services.Common;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATV212DriveV1Services.Connect
{
    [DefaultService(true)]
    public class ReadParamFromDriveV1 : TransfertService
    {
        public ReadParamFromDriveV1(IDeviceBrick serviceOwner)
            : base("ReadSynchronizedParameter", serviceOwner)
        {
        }

        /// <summary>
        /// Walks parent links to the top and casts it, so the top device must be a
        /// SystemDeviceBrick.
        /// </summary>
        private static SystemDeviceBrick GetSystemDevice(IDeviceBrick device)
        {
            IDeviceBrick rootDevice = device;

            while (rootDevice.ParentDevice != null)
            {
                rootDevice = rootDevice.ParentDevice;
            }
            return (SystemDeviceBrick)rootDevice;
        }
        
        protected override object[] DoExecute(params object[] arguments)
        {
            if (this.communicationService == null)
                this.transfertTool.GetCommunicationServiceInstance();
            // arguments[0] must be the IParameter to read; the result is false when no service
            // could be obtained.
            bool result = this.communicationService != null && this.transfertTool.LaunchUploadFromList(new List<IParameter> { (IParameter)arguments[0] });
            // Runs even after a failed read, so each execution starts without a held service.
            this.transfertTool.Disconnect();
            return new object[] { result };
        }
    }
}
