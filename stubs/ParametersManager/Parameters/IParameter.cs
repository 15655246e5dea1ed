// Stand-in for the host framework: the parameter manager's parameter contract.
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace ParametersManager.Valorizations.Parameters
{
    public interface IParameter
    {
        string Id { get; }

        IConfiguration Configuration { get; }

        IExtendedAttribute GetAttribute(string id);

        bool TryGetAttribute(string id, out IAttribute attribute);

        /// <summary>
        /// The parameter's path, e.g. MDL#DeviceParameters|CFG#RAM|PRM#F807.
        /// </summary>
        string Path { get; }
    }
}
