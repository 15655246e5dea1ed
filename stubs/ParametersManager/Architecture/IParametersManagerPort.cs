// Stand-in for the host framework: the parameter manager's port (models, path lookup, save and refresh).
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace ParametersManager.Architecture
{
    public interface IParametersManagerPort
    {
        IList<IModel> GetModels();

        IModel GetModel(string id);

        IAttribute GetAttribute(string path);

        /// <summary>
        /// The model, configuration, group, parameter or attribute at the path, or null.
        /// </summary>
        object GetElement(string path);

        /// <summary>
        /// Records the current value of every attribute of the model as its saved state.
        /// </summary>
        void SaveModelData(string modelId);

        /// <summary>
        /// Re-raises ValueChanged of every parameter's Value attribute of the model (the host re-binds its views).
        /// </summary>
        void InitModelInstances(string modelId);

        /// <summary>
        /// Re-raises ValueChanged of every parameter's Value attribute of the model (the host redraws).
        /// </summary>
        void RefreshModelData(string modelId);
    }
}
