// Stand-in for the host framework: the parameter manager's configuration contract.
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Configurations
{
    /// <summary>
    /// A configuration of a model: parameters, own attributes and nested configurations.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// The configuration id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The configuration's own parameters (not the nested configurations' ones).
        /// </summary>
        IList<IParameter> GetParameters();

        /// <summary>
        /// The own parameter of that id, or null.
        /// </summary>
        IParameter GetParameter(string id);

        /// <summary>
        /// The configuration's own attribute of that id, or null.
        /// </summary>
        IAttribute GetAttribute(string id);

        /// <summary>
        /// The model that holds the configuration.
        /// </summary>
        IModel GetModel();
    }
}
