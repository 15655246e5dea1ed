// Stand-in for the host framework: the parameter manager's model contract.
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;

namespace ParametersManager.Valorizations.Model
{
    public interface IModel
    {
        string Id { get; }

        /// <summary>
        /// The configuration of that id, nested ones included (depth first), or null.
        /// </summary>
        IConfiguration GetConfiguration(string id);

        /// <summary>
        /// The group of that id, top-level groups first, then subgroups; or null.
        /// </summary>
        IGroup GetGroup(string id);
    }
}
