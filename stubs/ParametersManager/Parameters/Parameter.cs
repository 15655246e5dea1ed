// Stand-in for the host framework: the parameter manager's parameter, as loaded from a model file.
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace ParametersManager.Valorizations.Parameters
{
    internal class Parameter : IParameter
    {
        #region Constructor

        internal Parameter(string id, Configuration configuration)
        {
            this.Id = id;
            this.Configuration = configuration;
            this.Path = configuration.Path + "|PRM#" + id;
            this.Attributes = new Dictionary<string, IExtendedAttribute>();
        }

        #endregion

        #region Properties

        public string Id { get; }

        public IConfiguration Configuration { get; }

        public string Path { get; }

        internal Dictionary<string, IExtendedAttribute> Attributes { get; }

        #endregion

        #region Methods

        public IExtendedAttribute GetAttribute(string id)
        {
            IExtendedAttribute attribute;
            return this.Attributes.TryGetValue(id, out attribute) ? attribute : null;
        }

        public bool TryGetAttribute(string id, out IAttribute attribute)
        {
            attribute = this.GetAttribute(id);
            return attribute != null;
        }

        #endregion
    }
}
