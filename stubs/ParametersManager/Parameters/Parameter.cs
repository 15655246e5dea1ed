// Stand-in for the host framework: the parameter manager's parameter, as loaded from a model file.
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace ParametersManager.Valorizations.Parameters
{
    /// <summary>
    /// A parameter and its attributes.
    /// </summary>
    internal class Parameter : IParameter
    {
        #region Constructor

        /// <summary>
        /// Creates an empty parameter of the configuration.
        /// </summary>
        internal Parameter(string id, Configuration configuration)
        {
            this.Id = id;
            this.Configuration = configuration;
            this.Path = configuration.Path + "|PRM#" + id;
            this.Attributes = new Dictionary<string, IExtendedAttribute>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The parameter id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The configuration that holds the parameter.
        /// </summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// The parameter's path.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The attributes by id, in file order.
        /// </summary>
        internal Dictionary<string, IExtendedAttribute> Attributes { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The attribute of that id, or null.
        /// </summary>
        public IExtendedAttribute GetAttribute(string id)
        {
            IExtendedAttribute attribute;
            return this.Attributes.TryGetValue(id, out attribute) ? attribute : null;
        }

        /// <summary>
        /// The attribute of that id, if any.
        /// </summary>
        public bool TryGetAttribute(string id, out IAttribute attribute)
        {
            attribute = this.GetAttribute(id);
            return attribute != null;
        }

        #endregion
    }
}
