using ATV212CommunicationService;
using CommunicationService;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ServiceToolsFactory
{
    /// <summary>
    /// Hands the services the communication tools of a device.
    /// </summary>
    public static class ServiceToolsFactory
    {
        private const string CONNEXION_ID_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#DeviceConnexionId|PRM#connexionId|ATB#value";

        /// <summary>
        /// Returns the drive's communication service, on the stored connection id or, with none
        /// stored, on a connection of its own.
        /// </summary>
        public static ICommunicationService GetCommonServiceToolsInstance(IDeviceBrick device)
        {
            IAttribute connexionId = device.ExtraDataParametersManager.GetAttribute(CONNEXION_ID_PATH);
            return new DriveCommunicationService(device, (connexionId == null) ? null : connexionId.AsString());
        }
    }
}
