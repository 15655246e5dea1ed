// Stand-in for the host framework: the parameter manager, holding models loaded from XML files.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace ParametersManager.Architecture
{
    /// <summary>
    /// The parameter manager: its models, looked up by path.
    /// </summary>
    public class ParametersManager : IParametersManagerPort
    {
        #region Fields

        /// <summary>
        /// The models, in load order.
        /// </summary>
        private readonly List<IModel> models = new List<IModel>();

        /// <summary>
        /// The saved value of each attribute (SaveModelData).
        /// </summary>
        private readonly Dictionary<IAttribute, object> savedValues = new Dictionary<IAttribute, object>();

        #endregion

        #region Constructor

        /// <summary>
        /// Loads each XML file as one model.
        /// </summary>
        public ParametersManager(params string[] xmlFiles)
        {
            foreach (string xmlFile in xmlFiles)
            {
                this.AddModel(XmlModelLoader.Load(xmlFile));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a model.
        /// </summary>
        public void AddModel(IModel model)
        {
            this.models.Add(model);
        }

        /// <summary>
        /// The loaded models.
        /// </summary>
        public IList<IModel> GetModels()
        {
            return this.models.AsReadOnly();
        }

        /// <summary>
        /// The model of that id, or null.
        /// </summary>
        public IModel GetModel(string id)
        {
            return this.models.FirstOrDefault(m => m.Id == id);
        }

        /// <summary>
        /// The attribute at the path, or null.
        /// </summary>
        public IAttribute GetAttribute(string path)
        {
            return this.GetElement(path) as IAttribute;
        }

        /// <summary>
        /// The element at the path, or null.
        /// </summary>
        public object GetElement(string path)
        {
            return PathResolver.Resolve(this.models, path);
        }

        /// <summary>
        /// Records the current value of every attribute of the model as its saved state.
        /// </summary>
        public void SaveModelData(string modelId)
        {
            Model model = this.GetModel(modelId) as Model;
            if (model != null)
            {
                foreach (IAttribute attribute in model.Configurations.SelectMany(c => c.AllAttributes()))
                {
                    this.savedValues[attribute] = attribute.AsObject();
                }
            }
        }

        /// <summary>
        /// Re-raises ValueChanged of every parameter's Value attribute of the model.
        /// </summary>
        public void InitModelInstances(string modelId)
        {
            this.RaiseValuesChanged(modelId);
        }

        /// <summary>
        /// Re-raises ValueChanged of every parameter's Value attribute of the model.
        /// </summary>
        public void RefreshModelData(string modelId)
        {
            this.RaiseValuesChanged(modelId);
        }

        /// <summary>
        /// Raises ValueChanged of every parameter's Value attribute of the model.
        /// </summary>
        private void RaiseValuesChanged(string modelId)
        {
            Model model = this.GetModel(modelId) as Model;
            if (model != null)
            {
                foreach (var parameter in model.Configurations.SelectMany(c => c.AllParameters()))
                {
                    ExtendedAttribute value = parameter.GetAttribute("Value") as ExtendedAttribute;
                    if (value != null)
                    {
                        value.RaiseValueChanged(this);
                    }
                }
            }
        }

        #endregion
    }
}
