// Stand-in for the host framework: the levels of the errors a service reports to the kernel.
namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Level of an error reported with ServicesManager.NotifyError.
    /// </summary>
    public enum ErrorLevel
    {
        Error,
        USER_ERROR
    }
}
