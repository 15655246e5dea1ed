/*
 * Stand-in for the host framework's dialog library: the description of how a widget property is
 * bound to a device attribute. The stand-in only holds it.
 */

namespace GUILibraryInterfaces.Common.PropertyModel
{
    #region Enumerations
    /// <summary>
    /// How the bound attribute acts on the property.
    /// </summary>
    public enum OperationValue
    {
        None,
        SWITCH
    }
    #endregion

    /// <summary>
    /// Binding of one widget property: attribute name and type, and the operation applied.
    /// </summary>
    public class PropertyModel
    {
        #region Properties
        /// <summary>
        /// Name of the bound attribute.
        /// </summary>
        public string AttributeName { get; set; } = string.Empty;

        /// <summary>
        /// Type of the bound attribute.
        /// </summary>
        public string AttributeType { get; set; } = string.Empty;

        /// <summary>
        /// Operation applied between attribute and property.
        /// </summary>
        public OperationValue Operation { get; set; } = OperationValue.None;
        #endregion
    }
}
