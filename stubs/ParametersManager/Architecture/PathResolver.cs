// Stand-in for the host framework: resolves the parameter manager's paths (MDL#m|CFG#c|PRM#p|ATB#a, GRP#g).
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Architecture
{
    internal static class PathResolver
    {
        internal static object Resolve(IEnumerable<Valorizations.Model.IModel> models, string path)
        {
            object current = null;
            string[] parts = path.Split('|');
            for (int i = 0; i < parts.Length; i++)
            {
                int separator = parts[i].IndexOf('#');
                if (separator < 0)
                {
                    return null;
                }
                string kind = parts[i].Substring(0, separator);
                string id = parts[i].Substring(separator + 1);
                current = Step(i == 0 ? models : null, current, kind, id);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static object Step(IEnumerable<Valorizations.Model.IModel> models, object current, string kind, string id)
        {
            Valorizations.Model.Model model = current as Valorizations.Model.Model;
            Configuration configuration = current as Configuration;
            Group group = current as Group;
            Parameter parameter = current as Parameter;
            switch (kind)
            {
                case "MDL":
                    return models == null ? null : models.FirstOrDefault(m => m.Id == id);
                case "CFG":
                    if (model != null)
                    {
                        return model.Configurations.FirstOrDefault(c => c.Id == id);
                    }
                    return configuration == null ? null : configuration.Configurations.FirstOrDefault(c => c.Id == id);
                case "PRM":
                    return configuration == null ? null : configuration.GetParameter(id);
                case "GRP":
                    if (model != null)
                    {
                        return model.Groups.FirstOrDefault(g => g.Id == id);
                    }
                    return group == null ? null : group.Subgroups.FirstOrDefault(g => g.Id == id);
                case "ATB":
                    if (parameter != null)
                    {
                        return parameter.GetAttribute(id);
                    }
                    return configuration == null ? null : configuration.GetAttribute(id);
                default:
                    return null;
            }
        }
    }
}
