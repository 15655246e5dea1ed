// Stand-in for the host framework: the parameter manager's configuration, as loaded from a model file.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Configurations
{
    /// <summary>
    /// A configuration: own attributes, parameters and nested configurations.
    /// </summary>
    internal class Configuration : IConfiguration
    {
        #region Fields

        /// <summary>
        /// The model that holds the configuration.
        /// </summary>
        private readonly IModel model;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an empty configuration under the given path (the model's or the parent configuration's).
        /// </summary>
        internal Configuration(string id, IModel model, string parentPath)
        {
            this.Id = id;
            this.model = model;
            this.Path = parentPath + "|CFG#" + id;
            this.Attributes = new Dictionary<string, IAttribute>();
            this.Parameters = new List<Parameter>();
            this.Configurations = new List<Configuration>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The configuration id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The configuration's path.
        /// </summary>
        internal string Path { get; }

        /// <summary>
        /// The own attributes by id.
        /// </summary>
        internal Dictionary<string, IAttribute> Attributes { get; }

        /// <summary>
        /// The own parameters, in file order.
        /// </summary>
        internal List<Parameter> Parameters { get; }

        /// <summary>
        /// The nested configurations, in file order.
        /// </summary>
        internal List<Configuration> Configurations { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The own parameters.
        /// </summary>
        public IList<IParameter> GetParameters()
        {
            return this.Parameters.Cast<IParameter>().ToList();
        }

        /// <summary>
        /// The own parameter of that id, or null.
        /// </summary>
        public IParameter GetParameter(string id)
        {
            return this.Parameters.FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// The own attribute of that id, or null.
        /// </summary>
        public IAttribute GetAttribute(string id)
        {
            IAttribute attribute;
            return this.Attributes.TryGetValue(id, out attribute) ? attribute : null;
        }

        /// <summary>
        /// The model that holds the configuration.
        /// </summary>
        public IModel GetModel()
        {
            return this.model;
        }

        /// <summary>
        /// This configuration or a nested one of that id (depth first), or null.
        /// </summary>
        internal Configuration Find(string id)
        {
            if (this.Id == id)
            {
                return this;
            }
            return this.Configurations.Select(c => c.Find(id)).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// Every attribute of the configuration, its parameters and its nested configurations.
        /// </summary>
        internal IEnumerable<IAttribute> AllAttributes()
        {
            return this.Attributes.Values
                .Concat(this.Parameters.SelectMany(p => p.Attributes.Values))
                .Concat(this.Configurations.SelectMany(c => c.AllAttributes()));
        }

        /// <summary>
        /// Every parameter of the configuration and its nested configurations.
        /// </summary>
        internal IEnumerable<Parameter> AllParameters()
        {
            return this.Parameters.Concat(this.Configurations.SelectMany(c => c.AllParameters()));
        }

        #endregion
    }
}
