// Stand-in for the host framework: the brick the host registers for a parameter manager.
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Architecture
{
    /// <summary>
    /// The brick that gives access to a parameter manager.
    /// </summary>
    public class ParametersManagerBrick
    {
        /// <summary>
        /// The parameter manager's port.
        /// </summary>
        public IParametersManagerPort parameterManagerPort;

        /// <summary>
        /// Creates the brick of the port.
        /// </summary>
        public ParametersManagerBrick(IParametersManagerPort port)
        {
            this.parameterManagerPort = port;
        }

        /// <summary>
        /// The attribute at the path, or null.
        /// </summary>
        public IAttribute GetElement(string path)
        {
            return this.parameterManagerPort.GetAttribute(path);
        }
    }
}
