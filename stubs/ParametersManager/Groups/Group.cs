// Stand-in for the host framework: the parameter manager's group, as loaded from a model file.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Groups
{
    internal class Group : IGroup
    {
        #region Constructor

        internal Group(string id, string parentPath)
        {
            this.Id = id;
            this.Path = parentPath + "|GRP#" + id;
            this.Parameters = new List<IParameter>();
            this.Subgroups = new List<Group>();
        }

        #endregion

        #region Properties

        public string Id { get; }

        public string Path { get; }

        internal List<IParameter> Parameters { get; }

        internal List<Group> Subgroups { get; }

        #endregion

        #region Methods

        public IParameter[] GetParameters()
        {
            return this.Parameters.ToArray();
        }

        public IGroup[] GetSubgroups()
        {
            return this.Subgroups.ToArray<IGroup>();
        }

        internal Group FindSubgroup(string id)
        {
            foreach (Group subgroup in this.Subgroups)
            {
                Group found = subgroup.Id == id ? subgroup : subgroup.FindSubgroup(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion
    }
}
