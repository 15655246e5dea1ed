using ATV212ParameterManager;
using CommunicationService;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATV212CommunicationService
{
    /// <summary>
    /// Reads and writes the drive's registers through the device's protocols manager, on the
    /// connection that BeforeConnectedMode opened or, with none, on one it opens as BeforeConnectedMode
    /// does and closes on Disconnect. A parameter is addressed by its RegisterAddressP.
    /// </summary>
    public class DriveCommunicationService : ICommunicationService
    {
        #region Constants
        private const string REGISTER_ADDRESS_ATTRIBUTE = "RegisterAddressP";
        private const string READ_SERVICE = "Read";
        private const string WRITE_SERVICE = "Write";
        private const string CHECK_PARAMETER = "F807";
        private const string MODBUS_SL_ID = "59629a40-285f-11db-a98b-0800200c9a66";
        private const int TIME_OUT = 30000;
        #endregion

        private readonly IProtocolsManagerPort protocolsManager;
        private readonly IATV212ParameterManagerPort parameterManager;
        private string connectionId;
        private readonly bool ownConnection;

        #region Constructor
        /// <summary>
        /// Opens the service on the connection id stored for the device, or connects when none is stored.
        /// </summary>
        public DriveCommunicationService(IDeviceBrick device, string connectionId)
        {
            this.protocolsManager = device.ProtocolsManager;
            this.parameterManager = new ATV212ParameterManagerBrick(device.ParametersManager);
            this.ownConnection = string.IsNullOrEmpty(connectionId);
            this.connectionId = this.ownConnection ? this.Connect() : connectionId;
        }

        private string Connect()
        {
            byte address = (this.protocolsManager.GetWorkingPhysicalProtocol() == MODBUS_SL_ID) ? (byte)this.protocolsManager.GetUserConnectionInfoAsObjects()[0] : (byte)248;
            object[] result = this.protocolsManager.Connect(address, TIME_OUT);
            return (result != null && result.Length != 0) ? (string)result[0] : null;
        }
        #endregion

        #region ICommunicationService
        public bool ReadParameter(string name, ref ushort value)
        {
            return this.ReadParameter(this.parameterManager.GetParameter(name), ref value);
        }

        public bool ReadParameter(IParameter parameter, ref ushort value)
        {
            object[] result = this.Execute(READ_SERVICE, parameter);
            if (result == null)
            {
                return false;
            }
            value = (ushort)result[1];
            return true;
        }

        public bool WriteParameter(string name, ushort value)
        {
            return this.WriteParameter(this.parameterManager.GetParameter(name), value);
        }

        public bool WriteParameter(IParameter parameter, int value)
        {
            return this.Execute(WRITE_SERVICE, parameter, unchecked((ushort)value)) != null;
        }

        /// <summary>
        /// Ends this service's use of the connection, closing the one it opened; later reads and writes fail.
        /// </summary>
        public void Disconnect()
        {
            if (this.ownConnection && this.connectionId != null)
            {
                this.protocolsManager.Disconnect(this.connectionId, TIME_OUT);
            }
            this.connectionId = null;
        }

        /// <summary>
        /// Checks that the drive still answers on the connection.
        /// </summary>
        public bool RecheckConnection()
        {
            ushort value = 0;
            return this.ReadParameter(CHECK_PARAMETER, ref value);
        }

        public void ResetProtocolTimeOut()
        {
            this.protocolsManager.SetTimeoutFlag(false);
        }
        #endregion

        /// <summary>
        /// Sends one request for the parameter's register; null when the parameter has no address,
        /// the connection is closed or the drive does not answer.
        /// </summary>
        private object[] Execute(string serviceId, IParameter parameter, params object[] values)
        {
            IAttribute address = null;
            if (this.connectionId == null || parameter == null || !parameter.TryGetAttribute(REGISTER_ADDRESS_ATTRIBUTE, out address))
            {
                return null;
            }
            object[] arguments = new object[2 + values.Length];
            arguments[0] = this.connectionId;
            arguments[1] = ATV212ParameterManagerBrick.ConvertToUInt16(address);
            values.CopyTo(arguments, 2);
            return this.protocolsManager.ExecuteCommunicationService(serviceId, arguments);
        }
    }
}
