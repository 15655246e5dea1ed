// Stand-in for the host framework: the parameter manager's group contract.
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Groups
{
    public interface IGroup
    {
        string Id { get; }

        /// <summary>
        /// The group's path, e.g. MDL#DeviceParameters|GRP#FaultDataSources|GRP#FaultDataSources.TVFault.Board.
        /// </summary>
        string Path { get; }

        IParameter[] GetParameters();

        IGroup[] GetSubgroups();
    }
}
