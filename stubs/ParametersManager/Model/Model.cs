// Stand-in for the host framework: the parameter manager's model, as loaded from a model file.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;

namespace ParametersManager.Valorizations.Model
{
    internal class Model : IModel
    {
        #region Constructor

        internal Model(string id)
        {
            this.Id = id;
            this.Path = "MDL#" + id;
            this.Configurations = new List<Configuration>();
            this.Groups = new List<Group>();
        }

        #endregion

        #region Properties

        public string Id { get; }

        internal string Path { get; }

        internal List<Configuration> Configurations { get; }

        internal List<Group> Groups { get; }

        #endregion

        #region Methods

        public IConfiguration GetConfiguration(string id)
        {
            return this.Configurations.Select(c => c.Find(id)).FirstOrDefault(c => c != null);
        }

        public IGroup GetGroup(string id)
        {
            return this.Groups.FirstOrDefault(g => g.Id == id)
                ?? this.Groups.Select(g => g.FindSubgroup(id)).FirstOrDefault(g => g != null);
        }

        #endregion
    }
}
