// Stand-in for the host framework: the attribute that marks a service class as the default one.
using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultServiceAttribute : Attribute
    {
        private readonly bool isDefault;

        public DefaultServiceAttribute(bool isDefault)
        {
            this.isDefault = isDefault;
        }
    }
}
