// Stand-in for the host framework: the extended attribute contract of the parameter manager.
namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute of a parameter.
    /// </summary>
    public interface IExtendedAttribute : IAttribute
    {
    }
}
