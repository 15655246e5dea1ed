// Stand-in for the host framework: the parameter manager's group, as loaded from a model file.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Groups
{
    /// <summary>
    /// A group: references to parameters of the model, and subgroups.
    /// </summary>
    internal class Group : IGroup
    {
        #region Constructor

        /// <summary>
        /// Creates an empty group under the given path (the model's or the parent group's).
        /// </summary>
        internal Group(string id, string parentPath)
        {
            this.Id = id;
            this.Path = parentPath + "|GRP#" + id;
            this.Parameters = new List<IParameter>();
            this.Subgroups = new List<Group>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The group id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The group's path.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The parameters the group refers to.
        /// </summary>
        internal List<IParameter> Parameters { get; }

        /// <summary>
        /// The subgroups.
        /// </summary>
        internal List<Group> Subgroups { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The parameters the group refers to.
        /// </summary>
        public IParameter[] GetParameters()
        {
            return this.Parameters.ToArray();
        }

        /// <summary>
        /// The subgroups.
        /// </summary>
        public IGroup[] GetSubgroups()
        {
            return this.Subgroups.ToArray<IGroup>();
        }

        /// <summary>
        /// The subgroup of that id at any depth (depth first), or null.
        /// </summary>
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
