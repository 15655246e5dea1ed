// Stand-in for the host framework: the service that starts and stops a device's monitoring service.
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;

namespace Operate.MonitoringServices.Services
{
    /// <summary>
    /// Starts (argument true, the default) or stops (false) the owner device's OperateMonitoringService.
    /// </summary>
    public class OperateMonitoringServiceLauncher : SynchronousService
    {
        private readonly IDeviceBrick owner;

        public OperateMonitoringServiceLauncher(string id, IDeviceBrick owner)
            : base(id, owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Starts or stops the device's monitoring service: {true} when done, {false} when the device has none.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            DeviceBrick device = this.owner as DeviceBrick;
            OperateMonitoringService service = device == null ? null : device.OperateMonitoringService;
            if (service == null)
            {
                return new object[] { false };
            }
            bool start = arguments == null || arguments.Length == 0 || !(arguments[0] is bool) || (bool)arguments[0];
            if (start)
            {
                service.Start();
            }
            else
            {
                service.Stop();
            }
            return new object[] { true };
        }
    }
}
