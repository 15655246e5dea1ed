// Stand-in for the host framework: the system device brick, the root of the devices.
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    public class SystemDeviceBrick : DeviceBrick
    {
        public SystemDeviceBrick(string id, Kernel kernel, IParametersManagerPort parametersManager, IParametersManagerPort extraData, IProtocolsManagerPort protocolsManager)
            : base(id, kernel, parametersManager, extraData, protocolsManager)
        {
        }
    }
}
