// Stand-in for the host framework: the device brick contract (a device of the system and its services).
using System.Collections.Generic;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// A device of the system: parent, subdevices, parameter managers, protocols manager and services.
    /// </summary>
    public interface IDeviceBrick : IServiceOwner
    {
        /// <summary>
        /// The parent device, or null for the root.
        /// </summary>
        IDeviceBrick ParentDevice { get; }

        /// <summary>
        /// The subdevices by id.
        /// </summary>
        IDictionary<string, IDeviceBrick> SubDevices { get; }

        /// <summary>
        /// The device's parameter manager.
        /// </summary>
        IParametersManagerPort ParametersManager { get; }

        /// <summary>
        /// The device's extra-data parameter manager.
        /// </summary>
        IParametersManagerPort ExtraDataParametersManager { get; }

        /// <summary>
        /// The protocols manager in front of the drive.
        /// </summary>
        IProtocolsManagerPort ProtocolsManager { get; }

        /// <summary>
        /// True when the device has a service of that id.
        /// </summary>
        bool SynchronousServiceExists(string serviceId);

        /// <summary>
        /// Runs the device's service of that id; its object[] result, or null when the device has none.
        /// </summary>
        object ExecuteSynchronousDeviceService(string serviceId, params object[] arguments);
    }
}
