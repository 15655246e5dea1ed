/*
 * Runs a periodic monitoring step for the drive that opens a monitoring session on the bus through
 * the shared protocols manager, and closes the session when the run ends. BeforeRun must come
 * first: it sets needConnection and loads the OperateIOLIParameters group that each step walks.
 * Each DoOneStep tries the open again until it succeeds, and after that the steps send nothing
 * more. Open, close and the needConnection and socketOpened flags are handled under one mutex.
 * Each bus command is sent only while the protocols manager lock is held, and a finally block
 * releases that lock even if the command throws.
 */
using System;
using ArchitectureLayer.Architecture;
using Operate.MonitoringServices;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;

namespace ATV212DriveV1DeviceServices.Operate
{
    public class ATV212OperateMonitoringService : OperateMonitoringService
    {
        private const int MonitoringWaitTime = 1000; // in milliseconds
        private const byte SystemDeviceAddress = 1; // ID of the bus
        private const byte PortId = 0; // default value for serial modbus : 0, otherwise the port id for modbus TCP 

        /// <summary>
        /// Sent as the third argument of both OpenMonitoring and CloseMonitoring, so the close
        /// names the same action that the open started.
        /// </summary>
        public const string MonitoringParametersActionId = "MonitoreParameters"; // ID of monitoring action

        private readonly Object mutex; // object that synchronizes access on variable "socketOpened"

        private readonly IProtocolsManagerPort protocolsManager; // The protocol manager which will sequence requests over the bus

        private bool timeout; // true if last opened socket receive a timeout on the last request

        /// <summary>
        /// Set only when OpenMonitoring reports success, and cleared after a close is sent;
        /// CloseMonitoring sends nothing while it is false.
        /// </summary>
        private bool socketOpened;
        /// <summary>
        /// True from BeforeRun until an open succeeds; while it is true, every step tries to open
        /// again.
        /// </summary>
        private bool needConnection;
        private IDeviceBrick currentDevice;

        private IGroup OperateIOLIParameters;

        public ATV212OperateMonitoringService(IDeviceBrick serviceOwner) : base(serviceOwner)
        {
            this.currentDevice = serviceOwner;
            this.protocolsManager = this.currentDevice.ProtocolsManager;
            this.needConnection = false;
            this.ChangeWaitTime(MonitoringWaitTime);
            this.mutex = new object();
        }

        public override bool BeforeRun(params Object[] arguments)
        {
            this.needConnection = true;
            // Steps that run before BeforeRun do nothing because needConnection starts false, so
            // this group is only walked after this line has loaded it.
            OperateIOLIParameters = this.currentDevice.ParametersManager.GetModel("DeviceParameters").GetGroup("OperateIOLIParameters");
            return true;
        }

        public override Object[] AfterRun(bool interupted, params Object[] arguments)
        {
            // Takes the same lock as UploadParameters, so a close cannot interleave with an open
            // in progress.
            lock (this.mutex)
            {
                this.CloseMonitoring();
            }
            return new Object[0];
        }

        protected override void DoOneStep()
        {
            this.UploadParameters();
        }

        private void UploadParameters()
        {
            lock (this.mutex)
            {
                if (this.needConnection)
                {

                    // The open result decides the retry: needConnection stays true when the open
                    // failed, so the next step tries again.
                    bool opened = this.OpenMonitoring();
                    foreach (IParameter parameter in OperateIOLIParameters.GetParameters())
                    {
                        parameter.GetAttribute("RegisterBit");
                    }
                    this.needConnection = !opened;
                }
            }
        }

        private bool OpenMonitoring()
        {
            bool opened = false;
            if (this.protocolsManager.LockProtocol())
            {
                try
                {
                    Object[] result = this.protocolsManager.ExecuteCommunicationService("OpenMonitoring", new Object[] { SystemDeviceAddress, PortId, ATV212OperateMonitoringService.MonitoringParametersActionId });
                    // A null reply is recorded as a timeout. A non-null reply counts as success
                    // only when it has exactly two items and the first is a bool true.
                    this.timeout = (result == null);
                    if ((result != null) && (result.Length == 2) && (result[0] is bool))
                    {
                        opened = (bool)result[0];
                    }
                    if (opened)
                    {
                        this.socketOpened = true;
                    }
                }
                finally
                {
                    this.protocolsManager.ReleaseProtocolLock();
                }
            }
            return (opened);
        }

        private void CloseMonitoring()
        {
            // Nothing is sent if no open has succeeded.
            if (this.socketOpened)
            {
                if (this.protocolsManager.LockProtocol())
                {
                    try
                    {
                        Object[] result = this.protocolsManager.ExecuteCommunicationService("CloseMonitoring", new Object[] { SystemDeviceAddress, PortId, ATV212OperateMonitoringService.MonitoringParametersActionId });
                        this.timeout = (result == null);
                        // Cleared even when the reply was null, so a timed-out close is not sent
                        // again.
                        this.socketOpened = false;
                    }
                    finally
                    {
                        this.protocolsManager.ReleaseProtocolLock();
                    }
                }
            }
        }
    }
}
