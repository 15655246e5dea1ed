// Stand-in for the host framework: the parameter manager's model, as loaded from a model file.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;

namespace ParametersManager.Valorizations.Model
{
    /// <summary>
    /// A model: top-level configurations and groups.
    /// </summary>
    internal class Model : IModel
    {
        #region Constructor

        /// <summary>
        /// Creates an empty model.
        /// </summary>
        internal Model(string id)
        {
            this.Id = id;
            this.Path = "MDL#" + id;
            this.Configurations = new List<Configuration>();
            this.Groups = new List<Group>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The model id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The model's path.
        /// </summary>
        internal string Path { get; }

        /// <summary>
        /// The top-level configurations.
        /// </summary>
        internal List<Configuration> Configurations { get; }

        /// <summary>
        /// The top-level groups.
        /// </summary>
        internal List<Group> Groups { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The configuration of that id, nested ones included (depth first), or null.
        /// </summary>
        public IConfiguration GetConfiguration(string id)
        {
            return this.Configurations.Select(c => c.Find(id)).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// The group of that id, top-level groups first, then subgroups; or null.
        /// </summary>
        public IGroup GetGroup(string id)
        {
            return this.Groups.FirstOrDefault(g => g.Id == id)
                ?? this.Groups.Select(g => g.FindSubgroup(id)).FirstOrDefault(g => g != null);
        }

        #endregion
    }
}
