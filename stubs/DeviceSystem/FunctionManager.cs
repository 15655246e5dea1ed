// Stand-in for the host framework: a device's function manager (which of its functions are enabled).
using System.Collections.Generic;

namespace DD.SysDev.Architecture
{
    public class FunctionManager
    {
        private readonly HashSet<string> enabled = new HashSet<string>();

        public void EnableFunctions(params string[] ids)
        {
            this.enabled.UnionWith(ids);
        }

        public void DisableFunctions(params string[] ids)
        {
            this.enabled.ExceptWith(ids);
        }

        public bool IsEnabled(string id)
        {
            return this.enabled.Contains(id);
        }
    }
}
