/*
 * Looks up the drive's parameters and groups through a device's parameters manager. Parameters are
 * searched only in the DeviceParameters model, first in RAM and then in COP, while groups are
 * searched in every model. Each lookup gives null on no match, and the only state held is the
 * wrapped manager.
 */
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ATV212ParameterManager
{
    /// <summary>
    /// Finds the drive's parameters in the RAM and COP configurations of the DeviceParameters model,
    /// and its groups in every model of the device.
    /// </summary>
    public class ATV212ParameterManagerBrick : IATV212ParameterManagerPort
    {
        #region Constants
        public const string CONFIGURATION_TYPE_INFO_CODE = "DeviceIdentificationData";
        public const string ATTRIBUT_INFO_CODE_DONE = "IsFromUploadDone";
        public const string ATTRIBUT_INFO_CODE_FROM_UPLOAD = "IsFromUpload";
        private const string MODEL_DEVICE_PARAMETERS = "DeviceParameters";
        /// <summary>
        /// The order matters: when both configurations hold an id, the RAM parameter is returned.
        /// </summary>
        private static readonly string[] PARAMETER_CONFIGURATIONS = new string[] { "RAM", "COP" };
        #endregion

        private readonly IParametersManagerPort parametersManager;

        #region Constructor
        /// <summary>
        /// Builds the port over the parameters manager of a device.
        /// </summary>
        public ATV212ParameterManagerBrick(IParametersManagerPort parametersManager)
        {
            this.parametersManager = parametersManager;
        }
        #endregion

        #region IATV212ParameterManagerPort
        public object GetElementByMnemo(string mnemo)
        {
            // This is only the parameter lookup, so a group id given as a mnemonic gives null.
            return this.GetParameter(mnemo);
        }

        public IGroup GetGroup(string groupId)
        {
            // Returns the group from the first model, in the order GetModels yields them, that
            // holds the id.
            foreach (IModel model in this.parametersManager.GetModels())
            {
                IGroup group = model.GetGroup(groupId);
                if (group != null)
                {
                    return group;
                }
            }
            return null;
        }

        public IParameter GetParameter(string parameterId)
        {
            IModel model = this.parametersManager.GetModel(MODEL_DEVICE_PARAMETERS);
            if (model != null)
            {
                foreach (string configurationId in PARAMETER_CONFIGURATIONS)
                {
                    IConfiguration configuration = model.GetConfiguration(configurationId);
                    // A model without this configuration is skipped rather than ending the search.
                    IParameter parameter = (configuration != null) ? configuration.GetParameter(parameterId) : null;
                    if (parameter != null)
                    {
                        return parameter;
                    }
                }
            }
            return null;
        }

        public int GetValueAsInt(string parameterId)
        {
            // An unknown id gets null from GetParameter, so this line throws
            // NullReferenceException instead of returning a number.
            return this.GetParameter(parameterId).GetAttribute("Value").AsInt();
        }
        #endregion

        /// <summary>
        /// Converts an attribute to the 16-bit word the drive holds; a negative value keeps its two's complement.
        /// </summary>
        public static ushort ConvertToUInt16(IAttribute attribute)
        {
            // Keeps the low 16 bits: -1 becomes 0xFFFF, and 70000 becomes 4464.
            return unchecked((ushort)attribute.AsInt());
        }
    }
}
