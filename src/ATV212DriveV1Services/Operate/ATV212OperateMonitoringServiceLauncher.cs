/*
 * Supplies the ATV212 operate monitoring launcher, which passes the fixed service name
 * "OperateMonitoringServiceLauncher" and its owner to the shared OperateMonitoringServiceLauncher
 * base class and adds no behaviour of its own.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ATV212CommunicationService;

namespace ATV212DriveV1Services.Operate
{
    public class ATV212OperateMonitoringServiceLauncher : global::Operate.MonitoringServices.Services.OperateMonitoringServiceLauncher
    {
        public ATV212OperateMonitoringServiceLauncher(IDeviceBrick serviceOwner)
            : base("OperateMonitoringServiceLauncher", serviceOwner)
        {
        }
    }
}
