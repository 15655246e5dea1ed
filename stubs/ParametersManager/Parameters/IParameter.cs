// Stand-in for the host framework: the parameter manager's parameter contract.
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace ParametersManager.Valorizations.Parameters
{
    /// <summary>
    /// A parameter of a configuration: a set of attributes by id.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// The parameter id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The configuration that holds the parameter.
        /// </summary>
        IConfiguration Configuration { get; }

        /// <summary>
        /// The attribute of that id, or null.
        /// </summary>
        IExtendedAttribute GetAttribute(string id);

        /// <summary>
        /// The attribute of that id, if any.
        /// </summary>
        bool TryGetAttribute(string id, out IAttribute attribute);

        /// <summary>
        /// The parameter's path, e.g. MDL#DeviceParameters|CFG#RAM|PRM#F807.
        /// </summary>
        string Path { get; }
    }
}
