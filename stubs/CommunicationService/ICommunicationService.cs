// Stand-in for the host framework: the communication service contract a device module implements.
using ParametersManager.Valorizations.Parameters;

namespace CommunicationService
{
    public interface ICommunicationService
    {
        bool ReadParameter(string name, ref ushort value);

        bool ReadParameter(IParameter parameter, ref ushort value);

        bool WriteParameter(string name, ushort value);

        bool WriteParameter(IParameter parameter, int value);

        void Disconnect();

        bool RecheckConnection();

        void ResetProtocolTimeOut();
    }
}
