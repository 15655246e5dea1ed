// Stand-in for the host framework: the attribute that marks a service class as the default one.
using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a service class as the host's default service for its id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultServiceAttribute : Attribute
    {
        /// <summary>
        /// Whether the class is the default service.
        /// </summary>
        private readonly bool isDefault;

        /// <summary>
        /// Marks the class.
        /// </summary>
        public DefaultServiceAttribute(bool isDefault)
        {
            this.isDefault = isDefault;
        }
    }
}
