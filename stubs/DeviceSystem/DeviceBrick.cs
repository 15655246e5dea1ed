// Stand-in for the host framework: a device brick, built by the host with its managers and services.
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using Operate.MonitoringServices;
using ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    public class DeviceBrick : IDeviceBrick
    {
        #region Constructor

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

        public string Id { get; }

        public Kernel Kernel { get; }

        public IDeviceBrick ParentDevice { get; private set; }

        public IDictionary<string, IDeviceBrick> SubDevices { get; }

        public IParametersManagerPort ParametersManager { get; }

        public IParametersManagerPort ExtraDataParametersManager { get; }

        public IProtocolsManagerPort ProtocolsManager { get; }

        public FunctionManager FunctionManager { get; }

        public IList<SynchronousService> Services { get; }

        public OperateMonitoringService OperateMonitoringService { get; set; }

        #endregion

        #region Methods

        public void AddSubDevice(DeviceBrick sub)
        {
            sub.ParentDevice = this;
            this.SubDevices[sub.Id] = sub;
        }

        public void AddService(SynchronousService service)
        {
            this.Services.Add(service);
        }

        public bool SynchronousServiceExists(string serviceId)
        {
            return this.Services.Any(s => s.Id == serviceId);
        }

        public object ExecuteSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            SynchronousService service = this.Services.FirstOrDefault(s => s.Id == serviceId);
            return service == null ? null : service.Execute(arguments);
        }

        #endregion
    }
}
