// Stand-in for the host framework: the system device brick, the root of the devices.
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// The root device of the system.
    /// </summary>
    public class SystemDeviceBrick : DeviceBrick
    {
        /// <summary>
        /// Creates the root device.
        /// </summary>
        public SystemDeviceBrick(string id, Kernel kernel, IParametersManagerPort parametersManager, IParametersManagerPort extraData, IProtocolsManagerPort protocolsManager)
            : base(id, kernel, parametersManager, extraData, protocolsManager)
        {
        }
    }
}
