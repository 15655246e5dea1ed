// Stand-in for the host framework: a device's function manager (which of its functions are enabled).
using System.Collections.Generic;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// The enabled functions of a device.
    /// </summary>
    public class FunctionManager
    {
        /// <summary>
        /// The ids of the enabled functions.
        /// </summary>
        private readonly HashSet<string> enabled = new HashSet<string>();

        /// <summary>
        /// Enables the functions.
        /// </summary>
        public void EnableFunctions(params string[] ids)
        {
            this.enabled.UnionWith(ids);
        }

        /// <summary>
        /// Disables the functions.
        /// </summary>
        public void DisableFunctions(params string[] ids)
        {
            this.enabled.ExceptWith(ids);
        }

        /// <summary>
        /// True when the function is enabled.
        /// </summary>
        public bool IsEnabled(string id)
        {
            return this.enabled.Contains(id);
        }
    }
}
