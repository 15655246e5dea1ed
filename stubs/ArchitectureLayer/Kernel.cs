// Stand-in for the host framework: the kernel, holding the elements provider and the services manager.
namespace ArchitectureLayer.Services
{
    public class Kernel
    {
        #region Constructor

        public Kernel()
        {
            this.ElementsProvider = new ElementsProvider();
            this.ServicesManager = new ServicesManager();
        }

        #endregion

        #region Properties

        public ElementsProvider ElementsProvider { get; }

        public ServicesManager ServicesManager { get; }

        #endregion
    }
}
