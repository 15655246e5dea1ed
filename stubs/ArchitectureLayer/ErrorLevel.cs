// Stand-in for the host framework: the levels of the errors a service reports to the kernel.
namespace ArchitectureLayer.Services
{
    public enum ErrorLevel
    {
        Error,
        USER_ERROR
    }
}
