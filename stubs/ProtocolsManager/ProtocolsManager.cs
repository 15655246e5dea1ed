// Stand-in for the host framework: the protocols manager, in front of the drive stand-in.
using System;
using System.Collections.Generic;
using System.Threading;
using DriveStandIn;

namespace DD.ProtMgr.Architecture
{
    /// <summary>
    /// The protocols manager: connections to the drive and its register reads and writes.
    /// </summary>
    public class ProtocolsManager : IProtocolsManagerPort
    {
        #region Fields

        /// <summary>
        /// How long LockProtocol waits for another thread's lock, in milliseconds.
        /// </summary>
        private const int LockTimeout = 5000;

        /// <summary>
        /// The drive behind the protocol.
        /// </summary>
        private readonly Drive drive;

        /// <summary>
        /// The working physical protocol id.
        /// </summary>
        private readonly string workingProtocolId;

        /// <summary>
        /// The slave address the user configured.
        /// </summary>
        private readonly byte userSlaveAddress;

        /// <summary>
        /// The protocol lock.
        /// </summary>
        private readonly object protocolLock = new object();

        /// <summary>
        /// The open connections.
        /// </summary>
        private readonly HashSet<string> connections = new HashSet<string>();

        /// <summary>
        /// The open monitoring actions.
        /// </summary>
        private readonly HashSet<string> monitorings = new HashSet<string>();

        /// <summary>
        /// The number of connections made, for their ids.
        /// </summary>
        private int connectionCount;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the protocols manager in front of the drive.
        /// </summary>
        public ProtocolsManager(Drive drive, string workingProtocolId, byte userSlaveAddress)
        {
            this.drive = drive;
            this.workingProtocolId = workingProtocolId;
            this.userSlaveAddress = userSlaveAddress;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The stored timeout flag.
        /// </summary>
        public bool TimeoutFlag { get; private set; }

        #endregion

        #region Lock

        /// <summary>
        /// Takes the protocol lock; false when another thread keeps it.
        /// </summary>
        public bool LockProtocol()
        {
            return Monitor.TryEnter(this.protocolLock, LockTimeout);
        }

        /// <summary>
        /// Releases the protocol lock when this thread holds it.
        /// </summary>
        public void ReleaseProtocolLock()
        {
            if (Monitor.IsEntered(this.protocolLock))
            {
                Monitor.Exit(this.protocolLock);
            }
        }

        #endregion

        #region Connections

        /// <summary>
        /// The working physical protocol id.
        /// </summary>
        public string GetWorkingPhysicalProtocol()
        {
            return this.workingProtocolId;
        }

        /// <summary>
        /// The user's connection info: { (byte) slave address }.
        /// </summary>
        public object[] GetUserConnectionInfoAsObjects()
        {
            return new object[] { this.userSlaveAddress };
        }

        /// <summary>
        /// Connects to the slave address: { connection id } when the drive answers there, else null.
        /// </summary>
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

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Disconnect(string connectionId, int timeout)
        {
            lock (this.connections)
            {
                this.connections.Remove(connectionId);
            }
        }

        /// <summary>
        /// Stores the timeout flag.
        /// </summary>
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

        /// <summary>
        /// True while the monitoring of that action is open.
        /// </summary>
        public bool IsMonitoring(string actionId)
        {
            lock (this.monitorings)
            {
                return this.monitorings.Contains(actionId);
            }
        }

        /// <summary>
        /// True when the connection is open.
        /// </summary>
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
