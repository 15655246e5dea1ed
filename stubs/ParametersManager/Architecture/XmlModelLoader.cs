// Stand-in for the host framework: loads one parameter model from its XML file.
using System;
using System.Linq;
using System.Xml;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Architecture
{
    internal static class XmlModelLoader
    {
        #region Load

        /// <summary>
        /// Loads the file as a model; the groups are read after every configuration so that their references resolve.
        /// </summary>
        internal static Valorizations.Model.Model Load(string xmlFile)
        {
            XmlDocument document = new XmlDocument();
            document.Load(xmlFile);
            XmlElement root = document.DocumentElement;
            Valorizations.Model.Model model = new Valorizations.Model.Model(root.GetAttribute("Id"));
            foreach (XmlElement element in root.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Configuration"))
            {
                model.Configurations.Add(ReadConfiguration(element, model, model.Path));
            }
            foreach (XmlElement element in root.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Group"))
            {
                model.Groups.Add(ReadGroup(element, model, model.Path));
            }
            return model;
        }

        #endregion

        #region Elements

        private static Configuration ReadConfiguration(XmlElement element, Valorizations.Model.Model model, string parentPath)
        {
            Configuration configuration = new Configuration(element.GetAttribute("Id"), model, parentPath);
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "Attribute":
                        ExtendedAttribute attribute = ReadAttribute(child);
                        configuration.Attributes[attribute.Id] = attribute;
                        break;
                    case "Parameter":
                        Parameter parameter = new Parameter(child.GetAttribute("Id"), configuration);
                        foreach (XmlElement attributeElement in child.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Attribute"))
                        {
                            ExtendedAttribute parameterAttribute = ReadAttribute(attributeElement);
                            parameter.Attributes[parameterAttribute.Id] = parameterAttribute;
                        }
                        configuration.Parameters.Add(parameter);
                        break;
                    case "Configuration":
                        configuration.Configurations.Add(ReadConfiguration(child, model, configuration.Path));
                        break;
                }
            }
            return configuration;
        }

        private static ExtendedAttribute ReadAttribute(XmlElement element)
        {
            string id = element.GetAttribute("Id");
            string type = element.HasAttribute("Type") ? element.GetAttribute("Type") : "String";
            string value = element.HasAttribute("Value") ? element.GetAttribute("Value") : null;
            string[] labels = element.HasAttribute("Labels")
                ? element.GetAttribute("Labels").Split(',').Select(l => l.Trim()).ToArray()
                : null;
            switch (type)
            {
                case "Boolean":
                    return new BooleanAttribute(id, value, labels);
                case "Int16":
                    return new Int16Attribute(id, value, labels);
                case "String":
                    return new StringAttribute(id, value, labels);
                default:
                    return new ExtendedAttribute(id, Type.GetType("System." + type, true), value, labels);
            }
        }

        private static Group ReadGroup(XmlElement element, Valorizations.Model.Model model, string parentPath)
        {
            Group group = new Group(element.GetAttribute("Id"), parentPath);
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "ParameterRef":
                        IConfiguration configuration = model.GetConfiguration(child.GetAttribute("Configuration"));
                        IParameter parameter = configuration == null ? null : configuration.GetParameter(child.GetAttribute("Id"));
                        if (parameter == null)
                        {
                            throw new InvalidOperationException("group " + group.Path + ": no parameter "
                                + child.GetAttribute("Configuration") + "/" + child.GetAttribute("Id"));
                        }
                        group.Parameters.Add(parameter);
                        break;
                    case "Group":
                        group.Subgroups.Add(ReadGroup(child, model, group.Path));
                        break;
                }
            }
            return group;
        }

        #endregion
    }
}
