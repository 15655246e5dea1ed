// Stand-in for the host framework: the device brick contract (a device of the system and its services).
using System.Collections.Generic;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    public interface IDeviceBrick : IServiceOwner
    {
        IDeviceBrick ParentDevice { get; }

        IDictionary<string, IDeviceBrick> SubDevices { get; }

        IParametersManagerPort ParametersManager { get; }

        IParametersManagerPort ExtraDataParametersManager { get; }

        IProtocolsManagerPort ProtocolsManager { get; }

        bool SynchronousServiceExists(string serviceId);

        /// <summary>
        /// Runs the device's service of that id; its object[] result, or null when the device has none.
        /// </summary>
        object ExecuteSynchronousDeviceService(string serviceId, params object[] arguments);
    }
}
