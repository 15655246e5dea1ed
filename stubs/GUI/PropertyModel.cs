/*
 * Stand-in for the host framework's dialog library: the description of how a widget property is
 * bound to a device attribute. The stand-in only holds it.
 */

namespace GUILibraryInterfaces.Common.PropertyModel
{
    #region Enumerations
    public enum OperationValue
    {
        None,
        SWITCH
    }
    #endregion

    public class PropertyModel
    {
        #region Properties
        public string AttributeName { get; set; } = string.Empty;

        public string AttributeType { get; set; } = string.Empty;

        public OperationValue Operation { get; set; } = OperationValue.None;
        #endregion
    }
}
