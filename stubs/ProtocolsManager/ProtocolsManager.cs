// Stand-in for the host framework: the protocols manager, in front of the drive stand-in.
using System;
using System.Collections.Generic;
using System.Threading;
using DriveStandIn;

namespace DD.ProtMgr.Architecture
{
    /// <summary>
    /// Answers the protocol calls from an in-memory drive: Connect hands out numbered connection
    /// ids only for the drive's own slave address, Read and Write reach the drive's registers only
    /// through a connection still held, and monitoring just records open action ids, which
    /// IsMonitoring reports. The protocol lock is a Monitor taken with a five-second wait and
    /// released only by the thread that holds it.
    /// </summary>
    public class ProtocolsManager : IProtocolsManagerPort
    {
        #region Fields

        private const int LockTimeout = 5000;

        private readonly Drive drive;

        private readonly string workingProtocolId;

        private readonly byte userSlaveAddress;

        private readonly object protocolLock = new object();

        private readonly HashSet<string> connections = new HashSet<string>();

        private readonly HashSet<string> monitorings = new HashSet<string>();

        private int connectionCount;

        #endregion

        #region Constructor

        public ProtocolsManager(Drive drive, string workingProtocolId, byte userSlaveAddress)
        {
            this.drive = drive;
            this.workingProtocolId = workingProtocolId;
            this.userSlaveAddress = userSlaveAddress;
        }

        #endregion

        #region Properties

        public bool TimeoutFlag { get; private set; }

        #endregion

        #region Lock

        public bool LockProtocol()
        {
            return Monitor.TryEnter(this.protocolLock, LockTimeout);
        }

        public void ReleaseProtocolLock()
        {
            if (Monitor.IsEntered(this.protocolLock))
            {
                Monitor.Exit(this.protocolLock);
            }
        }

        #endregion

        #region Connections

        public string GetWorkingPhysicalProtocol()
        {
            return this.workingProtocolId;
        }

        public object[] GetUserConnectionInfoAsObjects()
        {
            return new object[] { this.userSlaveAddress };
        }

        public object[] Connect(byte address, int timeout)
        {
            if (address != this.drive.SlaveAddress)
            {
                return null;
            }
            lock (this.connections)
            {
                string connectionId = "Connection" + (++this.connectionCount);
                this.connections.Add(connectionId);
                return new object[] { connectionId };
            }
        }

        public void Disconnect(string connectionId, int timeout)
        {
            lock (this.connections)
            {
                this.connections.Remove(connectionId);
            }
        }

        public void SetTimeoutFlag(bool flag)
        {
            this.TimeoutFlag = flag;
        }

        #endregion

        #region Communication services

        /// <summary>
        /// Read {connection id, address} -> {true, value}; Write {connection id, address, value} -> {true};
        /// OpenMonitoring / CloseMonitoring {address, port id, action id} -> {true, action id}.
        /// Null for an unknown connection or service.
        /// </summary>
        public object[] ExecuteCommunicationService(string serviceId, object[] arguments)
        {
            switch (serviceId)
            {
                case "Read":
                    if (!this.IsConnected((string)arguments[0]))
                    {
                        return null;
                    }
                    return new object[] { true, this.drive[Convert.ToUInt16(arguments[1])] };
                case "Write":
                    if (!this.IsConnected((string)arguments[0]))
                    {
                        return null;
                    }
                    this.drive[Convert.ToUInt16(arguments[1])] = Convert.ToUInt16(arguments[2]);
                    return new object[] { true };
                case "OpenMonitoring":
                case "CloseMonitoring":
                    string actionId = (string)arguments[2];
                    lock (this.monitorings)
                    {
                        if (serviceId == "OpenMonitoring")
                        {
                            this.monitorings.Add(actionId);
                        }
                        else
                        {
                            this.monitorings.Remove(actionId);
                        }
                    }
                    Console.Out.WriteLine("protocol {0} {1}", serviceId, actionId);
                    return new object[] { true, actionId };
                default:
                    return null;
            }
        }

        public bool IsMonitoring(string actionId)
        {
            lock (this.monitorings)
            {
                return this.monitorings.Contains(actionId);
            }
        }

        private bool IsConnected(string connectionId)
        {
            lock (this.connections)
            {
                return connectionId != null && this.connections.Contains(connectionId);
            }
        }

        #endregion
    }
}
