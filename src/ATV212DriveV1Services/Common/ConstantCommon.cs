namespace ATV212DriveV1Services.Common
{
    /// <summary>
    /// Names shared by the parameter check, as the transfer services spell them.
    /// </summary>
    public class ConstantCommon
    {
        public const string GROUP_DOWNLOAD = "ModbusSL_DownloadDevice";
        public const string MODEL_DEVICE_PARAMETERS = "DeviceParameters";
        public const string CONFIG_NAME_RAM = "RAM";
        public const string PARAM_FE12 = "FE12";
        public const string ATTRIBUTE_VALUE = "Value";
        public const string SYNCHRONIZED_YES = ConstantATV212.SYNCHRONIZED_YES;
        public const string YES = "YES";
        public const string NO = "NO";

        /// <summary>
        /// The check's answer when every drive value equals its model value.
        /// </summary>
        public const string RESULT_TRUE = "True";

        /// <summary>
        /// What the check returns when nothing differs.
        /// </summary>
        public const string ERROR_NONE = "";
    }

    /// <summary>
    /// Attribute names of the drive parameters.
    /// </summary>
    public class AttributeCommon
    {
        public const string ATTRIBUTE_REGISTERADDRESSP = "RegisterAddressP";
    }
}
