// Stand-in for the host framework: the kernel, holding the elements provider and the services manager.
namespace ArchitectureLayer.Services
{
    /// <summary>
    /// The host kernel.
    /// </summary>
    public class Kernel
    {
        #region Constructor

        /// <summary>
        /// Creates an empty kernel.
        /// </summary>
        public Kernel()
        {
            this.ElementsProvider = new ElementsProvider();
            this.ServicesManager = new ServicesManager();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The elements (bricks) the host registered by path.
        /// </summary>
        public ElementsProvider ElementsProvider { get; }

        /// <summary>
        /// The services the host registered, events and errors.
        /// </summary>
        public ServicesManager ServicesManager { get; }

        #endregion
    }
}
