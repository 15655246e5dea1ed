// Stand-in for the host framework: a device brick, built by the host with its managers and services.
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using Operate.MonitoringServices;
using ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// A device of the system.
    /// </summary>
    public class DeviceBrick : IDeviceBrick
    {
        #region Constructor

        /// <summary>
        /// Creates the device with its kernel, parameter managers and protocols manager.
        /// </summary>
        public DeviceBrick(string id, Kernel kernel, IParametersManagerPort parametersManager, IParametersManagerPort extraData, IProtocolsManagerPort protocolsManager)
        {
            this.Id = id;
            this.Kernel = kernel;
            this.ParametersManager = parametersManager;
            this.ExtraDataParametersManager = extraData;
            this.ProtocolsManager = protocolsManager;
            this.SubDevices = new Dictionary<string, IDeviceBrick>();
            this.FunctionManager = new FunctionManager();
            this.Services = new List<SynchronousService>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The device id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The kernel.
        /// </summary>
        public Kernel Kernel { get; }

        /// <summary>
        /// The parent device, or null for the root.
        /// </summary>
        public IDeviceBrick ParentDevice { get; private set; }

        /// <summary>
        /// The subdevices by id.
        /// </summary>
        public IDictionary<string, IDeviceBrick> SubDevices { get; }

        /// <summary>
        /// The device's parameter manager.
        /// </summary>
        public IParametersManagerPort ParametersManager { get; }

        /// <summary>
        /// The device's extra-data parameter manager.
        /// </summary>
        public IParametersManagerPort ExtraDataParametersManager { get; }

        /// <summary>
        /// The protocols manager.
        /// </summary>
        public IProtocolsManagerPort ProtocolsManager { get; }

        /// <summary>
        /// The functions the device enables and disables.
        /// </summary>
        public FunctionManager FunctionManager { get; }

        /// <summary>
        /// The device's own services (AddService).
        /// </summary>
        public IList<SynchronousService> Services { get; }

        /// <summary>
        /// The device's cyclic monitoring service (set by the host), or null.
        /// </summary>
        public OperateMonitoringService OperateMonitoringService { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a subdevice and makes this device its parent.
        /// </summary>
        public void AddSubDevice(DeviceBrick sub)
        {
            sub.ParentDevice = this;
            this.SubDevices[sub.Id] = sub;
        }

        /// <summary>
        /// Adds a service of the device.
        /// </summary>
        public void AddService(SynchronousService service)
        {
            this.Services.Add(service);
        }

        /// <summary>
        /// True when the device has a service of that id.
        /// </summary>
        public bool SynchronousServiceExists(string serviceId)
        {
            return this.Services.Any(s => s.Id == serviceId);
        }

        /// <summary>
        /// Runs the device's service of that id; its result, or null when the device has none.
        /// </summary>
        public object ExecuteSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            SynchronousService service = this.Services.FirstOrDefault(s => s.Id == serviceId);
            return service == null ? null : service.Execute(arguments);
        }

        #endregion
    }
}
