// Stand-in for the host framework: the parameter manager's configuration contract.
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations.Configurations
{
    public interface IConfiguration
    {
        string Id { get; }

        /// <summary>
        /// The configuration's own parameters (not the nested configurations' ones).
        /// </summary>
        IList<IParameter> GetParameters();

        IParameter GetParameter(string id);

        IAttribute GetAttribute(string id);

        IModel GetModel();
    }
}
