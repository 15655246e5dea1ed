// Stand-in for the host framework: the owner of services (a device), which gives them the kernel.
namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Anything that owns services and hands them the kernel.
    /// </summary>
    public interface IServiceOwner
    {
        /// <summary>
        /// The kernel the owned services run in.
        /// </summary>
        Kernel Kernel { get; }
    }
}
