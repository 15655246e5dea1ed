// Stand-in for the host framework: the parameter manager's port (models, path lookup, save and refresh).
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace ParametersManager.Architecture
{
    /// <summary>
    /// The port of a parameter manager.
    /// </summary>
    public interface IParametersManagerPort
    {
        /// <summary>
        /// The loaded models.
        /// </summary>
        IList<IModel> GetModels();

        /// <summary>
        /// The model of that id, or null.
        /// </summary>
        IModel GetModel(string id);

        /// <summary>
        /// The attribute at the path, or null when the path does not resolve to an attribute.
        /// </summary>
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
