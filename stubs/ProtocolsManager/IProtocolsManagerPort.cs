// Stand-in for the host framework: the protocols manager's port (lock, connections, communication services).
namespace DD.ProtMgr.Architecture
{
    public interface IProtocolsManagerPort
    {
        /// <summary>
        /// Takes the protocol lock; false when another thread keeps it.
        /// </summary>
        bool LockProtocol();

        /// <summary>
        /// Releases the protocol lock when this thread holds it.
        /// </summary>
        void ReleaseProtocolLock();

        /// <summary>
        /// Runs "Read", "Write", "OpenMonitoring" or "CloseMonitoring"; null when it fails.
        /// </summary>
        object[] ExecuteCommunicationService(string serviceId, object[] arguments);

        void SetTimeoutFlag(bool flag);

        bool TimeoutFlag { get; }

        string GetWorkingPhysicalProtocol();

        /// <summary>
        /// The user's connection info: { (byte) slave address }.
        /// </summary>
        object[] GetUserConnectionInfoAsObjects();

        /// <summary>
        /// Connects to the slave address: { connection id } when the drive answers there, else null.
        /// </summary>
        object[] Connect(byte address, int timeout);

        void Disconnect(string connectionId, int timeout);
    }
}
