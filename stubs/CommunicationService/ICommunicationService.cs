// Stand-in for the host framework: the communication service contract a device module implements.
using ParametersManager.Valorizations.Parameters;

namespace CommunicationService
{
    /// <summary>
    /// Reads and writes the drive's parameters over the device's connection.
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Reads the parameter of that name.
        /// </summary>
        bool ReadParameter(string name, ref ushort value);

        /// <summary>
        /// Reads the parameter.
        /// </summary>
        bool ReadParameter(IParameter parameter, ref ushort value);

        /// <summary>
        /// Writes the parameter of that name.
        /// </summary>
        bool WriteParameter(string name, ushort value);

        /// <summary>
        /// Writes the parameter.
        /// </summary>
        bool WriteParameter(IParameter parameter, int value);

        /// <summary>
        /// Closes the connection.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Checks that the connection still answers.
        /// </summary>
        bool RecheckConnection();

        /// <summary>
        /// Resets the protocol's timeout.
        /// </summary>
        void ResetProtocolTimeOut();
    }
}
