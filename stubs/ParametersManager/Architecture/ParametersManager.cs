// Stand-in for the host framework: the parameter manager, holding models loaded from XML files.
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace ParametersManager.Architecture
{
    public class ParametersManager : IParametersManagerPort
    {
        #region Fields

        private readonly List<IModel> models = new List<IModel>();

        private readonly Dictionary<IAttribute, object> savedValues = new Dictionary<IAttribute, object>();

        #endregion

        #region Constructor

        public ParametersManager(params string[] xmlFiles)
        {
            foreach (string xmlFile in xmlFiles)
            {
                this.AddModel(XmlModelLoader.Load(xmlFile));
            }
        }

        #endregion

        #region Methods

        public void AddModel(IModel model)
        {
            this.models.Add(model);
        }

        public IList<IModel> GetModels()
        {
            return this.models.AsReadOnly();
        }

        public IModel GetModel(string id)
        {
            return this.models.FirstOrDefault(m => m.Id == id);
        }

        public IAttribute GetAttribute(string path)
        {
            return this.GetElement(path) as IAttribute;
        }

        public object GetElement(string path)
        {
            return PathResolver.Resolve(this.models, path);
        }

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

        public void InitModelInstances(string modelId)
        {
            this.RaiseValuesChanged(modelId);
        }

        public void RefreshModelData(string modelId)
        {
            this.RaiseValuesChanged(modelId);
        }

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
