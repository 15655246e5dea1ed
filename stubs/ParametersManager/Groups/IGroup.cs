// Stand-in for the host framework: the parameter manager's group contract.
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Groups
{
    /// <summary>
    /// A group of parameters of a model, with subgroups.
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// The group id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The group's path, e.g. MDL#DeviceParameters|GRP#FaultDataSources|GRP#FaultDataSources.TVFault.Board.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// The parameters the group refers to, in file order.
        /// </summary>
        IParameter[] GetParameters();

        /// <summary>
        /// The subgroups, in file order.
        /// </summary>
        IGroup[] GetSubgroups();
    }
}
