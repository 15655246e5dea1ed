/*
 * Does the host framework's part: loads the project's model data, builds the root system device and
 * the ATV212 device under it with the drive stand-in behind the protocols manager, registers the
 * bricks the services fetch by path, and creates every service of the library on the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ArchitectureLayer.Services;
using ATV212DriveV1DeviceServices.Operate;
using ATV212DriveV1Services.Common;
using ATV212ParameterManager;
using DD.FM.Architecture;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using DriveStandIn;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using Models = ParametersManager.Architecture.ParametersManager;

namespace ATV212Example
{
    /// <summary>
    /// The ATV212 device as a host joins it.
    /// </summary>
    public class Host
    {
        #region Constants
        public const string MODBUS_SL_ID = "59629a40-285f-11db-a98b-0800200c9a66";
        public const byte SLAVE_ADDRESS = 1;
        private const string ENVIRONMENT_BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string DEVICE_BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        public const string FUNCTIONS_BRICK_PATH = "ATV212#FunctionModule#FunctionModule.DD.UserFunctions";
        #endregion

        public readonly Drive Drive;
        public readonly Kernel Kernel;
        public readonly SystemDeviceBrick Root;
        public readonly DeviceBrick Device;
        public readonly IATV212ParameterManagerPort Parameters;
        public readonly Dictionary<string, SynchronousService> Services = new Dictionary<string, SynchronousService>();

        #region Constructor
        /// <summary>
        /// Builds the system with the drive answering at its slave address, reached over serial Modbus
        /// at the user's slave address.
        /// </summary>
        public Host(byte userSlaveAddress = SLAVE_ADDRESS)
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Models deviceParameters = new Models(Path.Combine(data, "DeviceParameters.xml"));
            Models environment = new Models(Path.Combine(data, "Environment.xml"));
            Models topology = new Models(Path.Combine(data, "Topology.xml"));

            this.Drive = new Drive(SLAVE_ADDRESS);
            IProtocolsManagerPort protocols = new ProtocolsManager(this.Drive, MODBUS_SL_ID, userSlaveAddress);
            this.Kernel = new Kernel();
            this.Root = new SystemDeviceBrick("System", this.Kernel, topology, environment, protocols);
            this.Device = new DeviceBrick("ATV212", this.Kernel, deviceParameters, environment, protocols);
            this.Root.AddSubDevice(this.Device);
            this.Parameters = new ATV212ParameterManagerBrick(deviceParameters);

            this.Kernel.ElementsProvider.Register(ENVIRONMENT_BRICK_PATH, new ParametersManagerBrick(environment));
            this.Kernel.ElementsProvider.Register(DEVICE_BRICK_PATH, new ParametersManagerBrick(deviceParameters));
            this.Kernel.ElementsProvider.Register(FUNCTIONS_BRICK_PATH, new FunctionsManagerBrick(Path.Combine(data, "FunctionModule.xml")));
            this.Device.OperateMonitoringService = new ATV212OperateMonitoringService(this.Device);

            foreach (Type type in typeof(TransfertService).Assembly.GetTypes())
            {
                if (!type.IsAbstract && typeof(SynchronousService).IsAssignableFrom(type))
                {
                    SynchronousService service = (SynchronousService)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this.Device }, null);
                    this.Services[service.Id] = service;
                    this.Kernel.ServicesManager.RegisterService(service);
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs a service as the host does; a drive parameter id argument is handed on as that parameter.
        /// </summary>
        public object[] Run(string serviceId, params string[] arguments)
        {
            object[] values = new object[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                bool flag;
                IParameter parameter = this.Parameters.GetParameter(arguments[i]);
                values[i] = (parameter != null) ? parameter : (bool.TryParse(arguments[i], out flag) ? (object)flag : arguments[i]);
            }
            return this.Services[serviceId].Execute(values);
        }

        /// <summary>
        /// The drive register that a parameter names.
        /// </summary>
        public ushort this[string parameterId]
        {
            get { return this.Drive[this.Address(parameterId)]; }
            set { this.Drive[this.Address(parameterId)] = value; }
        }

        /// <summary>
        /// A model or environment attribute by path.
        /// </summary>
        public IAttribute Attribute(string path)
        {
            return this.Device.ParametersManager.GetAttribute(path) ?? this.Device.ExtraDataParametersManager.GetAttribute(path);
        }

        private ushort Address(string parameterId)
        {
            return ATV212ParameterManagerBrick.ConvertToUInt16(this.Parameters.GetParameter(parameterId).GetAttribute("RegisterAddressP"));
        }
    }
}
