// Stand-in for the host framework: the extended attribute contract of the parameter manager.
namespace ParametersManager.Valorizations.Attributes
{
    public interface IExtendedAttribute : IAttribute
    {
    }
}
