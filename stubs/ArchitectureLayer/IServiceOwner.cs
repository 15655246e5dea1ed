// Stand-in for the host framework: the owner of services (a device), which gives them the kernel.
namespace ArchitectureLayer.Services
{
    public interface IServiceOwner
    {
        Kernel Kernel { get; }
    }
}
