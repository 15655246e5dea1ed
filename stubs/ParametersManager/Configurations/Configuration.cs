// Stand-in for the host framework: the parameter manager's configuration, as loaded from a model file.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Configurations
{
    internal class Configuration : IConfiguration
    {
        #region Fields

        private readonly IModel model;

        #endregion

        #region Constructor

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

        public string Id { get; }

        internal string Path { get; }

        internal Dictionary<string, IAttribute> Attributes { get; }

        internal List<Parameter> Parameters { get; }

        internal List<Configuration> Configurations { get; }

        #endregion

        #region Methods

        public IList<IParameter> GetParameters()
        {
            return this.Parameters.Cast<IParameter>().ToList();
        }

        public IParameter GetParameter(string id)
        {
            return this.Parameters.FirstOrDefault(p => p.Id == id);
        }

        public IAttribute GetAttribute(string id)
        {
            IAttribute attribute;
            return this.Attributes.TryGetValue(id, out attribute) ? attribute : null;
        }

        public IModel GetModel()
        {
            return this.model;
        }

        internal Configuration Find(string id)
        {
            if (this.Id == id)
            {
                return this;
            }
            return this.Configurations.Select(c => c.Find(id)).FirstOrDefault(c => c != null);
        }

        internal IEnumerable<IAttribute> AllAttributes()
        {
            return this.Attributes.Values
                .Concat(this.Parameters.SelectMany(p => p.Attributes.Values))
                .Concat(this.Configurations.SelectMany(c => c.AllAttributes()));
        }

        internal IEnumerable<Parameter> AllParameters()
        {
            return this.Parameters.Concat(this.Configurations.SelectMany(c => c.AllParameters()));
        }

        #endregion
    }
}
