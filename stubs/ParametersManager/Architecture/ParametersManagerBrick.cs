// Stand-in for the host framework: the brick the host registers for a parameter manager.
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Architecture
{
    public class ParametersManagerBrick
    {
        public IParametersManagerPort parameterManagerPort;

        public ParametersManagerBrick(IParametersManagerPort port)
        {
            this.parameterManagerPort = port;
        }

        public IAttribute GetElement(string path)
        {
            return this.parameterManagerPort.GetAttribute(path);
        }
    }
}
