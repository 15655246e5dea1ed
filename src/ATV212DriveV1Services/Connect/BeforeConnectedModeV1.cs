/*
 * Opens the connection to the drive and publishes the outcome in the environment state attributes.
 * DoExecute sets the connection status to connecting, then refuses to connect when the
 * communication mode is both downgraded and download-only; in that case it reports an error and
 * sets the status to disconnected. Otherwise Connect opens a protocol connection and stores its id
 * in the same connexionId attribute that AfterConnectedModeV1 reads to close it. Success marks the
 * status connected and enables the StoreConfService and RestoreConfService functions. Any failure,
 * including the refusal, resets the Synchronized attribute to 0.
 */
using System;
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;
using ATV212DriveV1Services.Properties;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System.Windows.Forms;
using ATV212CommunicationService;
using DD.SysDev.Device;

namespace ATV212DriveV1Services.Connect
{
    public class BeforeConnectedModeV1 : SynchronousService
    {
        private const string CONNECT_ACTION = "ConnectToDevice";
        private const string CREATE_ONLINE_ACTION = "CreateProjectOnlineAction";
        private const string BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Timeout passed to each ProtocolsManager.Connect call made by Connect.
        /// </summary>
        private const int TIME_OUT = 30000;
        /// <summary>
        /// Identifier compared with the working physical protocol to decide where Connect takes its
        /// byte argument from.
        /// </summary>
        private const string MODBUS_SL_ID = "59629a40-285f-11db-a98b-0800200c9a66";
        /// <summary>
        /// Mode value that, together with the DowngradedCom flag, blocks the connection.
        /// </summary>
        private const string _DOWNLOAD_ONLY_MODE = "DOWNLOAD_ONLY";

        /// <summary>
        /// First element of the last Connect result, or empty when that call returned nothing.
        /// </summary>
        protected string m_ConnectionId;
        protected string m_ConnectionStatus;

        protected DeviceBrick m_SystemDevice;
        /// <summary>
        /// Set by BeforeExecute from the parent device's parameters; stays null when m_SystemDevice
        /// is null.
        /// </summary>
        protected IAttribute isStandardModeAttr;

        public BeforeConnectedModeV1(IDeviceBrick serviceOwner)
            : base("BeforeConnectedMode", (IServiceOwner)serviceOwner)
        {
            // The cast throws InvalidCastException when the owner is not a DeviceBrick.
            m_SystemDevice = (DeviceBrick)serviceOwner;
        }

        public override bool BeforeExecute()
        {
            if (m_SystemDevice != null)
            {
                // Read through ParentDevice, so the owner is expected to have a parent device with
                // a parameters manager.
                isStandardModeAttr = m_SystemDevice.ParentDevice.
                   ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|"
                   + "CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_IsStandardMode");
                                           
            }
            return base.BeforeExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool connectResult = false;

            ParametersManagerBrick pmBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);
            IAttribute connectedAttr = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");
            IAttribute synchronizedAttr = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
            string uc = pmBrick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC").AsString();

            if (connectedAttr != null)
            {
                ChangeState(connectedAttr, ConstantATV212.CONNECTING_STATE);
            }
			
			// Looked up by the same element path as BRICK_PATH.
			ParametersManagerBrick envPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(@"ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            // Both checks must hold. A downgraded link in any other mode still connects, and a
            // download-only mode without the DowngradedCom flag also connects.
            if (DowngradedCom(envPm) && DowngradedMode(envPm) == _DOWNLOAD_ONLY_MODE)
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.ERROR_CONNECT_ABORTED_FIRMWARE_VERSION);
                ChangeState(connectedAttr, ConstantATV212.DISCONNECTED_STATE);
            }
            else
            {
                
                connectedAttr.ChangeFrom(this, ConstantATV212.CONNECTING_STATE);

                // Connect
                connectResult = Connect();

                

                // The status reflects Connect alone: it is connected only when a connection id was
                // obtained and written.
                ChangeState(connectedAttr, connectResult ? ConstantATV212.CONNECTED_STATE : ConstantATV212.DISCONNECTED_STATE);
            
                if (connectResult)
                    m_SystemDevice.FunctionManager.EnableFunctions("StoreConfService", "RestoreConfService");
            }

            // connectResult stays false on the refusal path, so a refused connection also clears
            // Synchronized.
            if (!connectResult) // si erreur
            {
                ChangeState(synchronizedAttr, 0);
                
            }
            
            return new object[1] { connectResult };
        }

        /// <summary>
        /// Opens the protocol connection and returns true only when a non-empty connection id came
        /// back and its write to the connexionId attribute succeeded. Returns false without
        /// connecting when m_SystemDevice is null.
        /// </summary>
        private bool Connect()
        {
            bool connectResult = false;

            ParametersManagerBrick pmBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);

            if (m_SystemDevice != null)
            {
                object[] result;
                // On the MODBUS_SL_ID protocol the byte argument comes from the user's connection
                // settings; any other protocol uses the fixed 248.
                if (m_SystemDevice.ProtocolsManager.GetWorkingPhysicalProtocol() == MODBUS_SL_ID)
                {
                    object[] tmpUserTranslationTable = m_SystemDevice.ProtocolsManager.GetUserConnectionInfoAsObjects();
                    // The (byte) cast unboxes element 0, so it throws InvalidCastException unless
                    // the user info holds a boxed byte there.
                    result = m_SystemDevice.ProtocolsManager.Connect((byte)tmpUserTranslationTable[0], TIME_OUT);
                }
                else
                {
                    result = m_SystemDevice.ProtocolsManager.Connect((byte)248, TIME_OUT);
                } 
                
                if (result != null && result.Length != 0)
                {
                    // Element 0 is cast to string; a null element leaves m_ConnectionId null and
                    // the result false.
                    m_ConnectionId = (string)result[0];

                    IAttribute connectionIdAttribute = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#DeviceConnexionId|PRM#connexionId|ATB#value");

                    if (!String.IsNullOrEmpty(m_ConnectionId))
                    {
                        connectResult = connectionIdAttribute.ChangeFromString(this, m_ConnectionId);
                    }
                }
                else
                {
                    m_ConnectionId = string.Empty;
                }
            }
            return connectResult;
        }

        

        /// <summary>
        /// Writes a numeric state with this service as the change source; used both for the
        /// connection status and for the Synchronized flag.
        /// </summary>
        private void ChangeState(IAttribute connectedAtt, UInt32 state)
        {
            connectedAtt.ChangeFrom(this, state);
        }

        /// <summary>
        /// Runs ATV212ProtectionUnlock on the device and, recursively, on each sub-device, passing
        /// currentAction to each. Only the top device's own result is returned and sub-device
        /// results are discarded; a device without the service yields { true }.
        /// </summary>
        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            object[] ret = new object[1] { true };
            if (device.SynchronousServiceExists("ATV212ProtectionUnlock"))
            {
                ret = (object[])device.ExecuteSynchronousDeviceService("ATV212ProtectionUnlock", currentAction);
            }
            
            foreach (IDeviceBrick subDevice in device.SubDevices.Values)
            {
                ProtectionUnlock(subDevice, currentAction);
            }
            return ret;
        }

        /// <summary>
        /// True when the CommunicationMode group marks the link as downgraded; read from the brick
        /// passed in.
        /// </summary>
        private bool DowngradedCom(ParametersManagerBrick envPm)
        {
            return envPm.GetElement(@"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value").AsBoolean();
        }

        /// <summary>
        /// Returns the downgraded mode as text; DoExecute compares it with _DOWNLOAD_ONLY_MODE.
        /// </summary>
        private string DowngradedMode(ParametersManagerBrick envPm)
        {
            return envPm.GetElement(@"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value").AsString();
        }
    }
}
