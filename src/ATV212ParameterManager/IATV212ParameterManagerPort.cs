using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace ATV212ParameterManager
{
    /// <summary>
    /// Access to the drive's parameters and groups by their mnemonic, over the device's models.
    /// </summary>
    public interface IATV212ParameterManagerPort
    {
        /// <summary>
        /// Returns the parameter whose id is the mnemonic, or null.
        /// </summary>
        object GetElementByMnemo(string mnemo);

        /// <summary>
        /// Returns the first group of that id in the device's models, or null.
        /// </summary>
        IGroup GetGroup(string groupId);

        /// <summary>
        /// Returns the drive parameter of that id, or null.
        /// </summary>
        IParameter GetParameter(string parameterId);

        /// <summary>
        /// Returns the Value of the parameter of that id as an integer.
        /// </summary>
        int GetValueAsInt(string parameterId);
    }
}
