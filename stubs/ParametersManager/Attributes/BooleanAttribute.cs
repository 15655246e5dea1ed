// Stand-in for the host framework: the parameter manager's attribute declared as Boolean.
namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute declared as Boolean.
    /// </summary>
    public class BooleanAttribute : ExtendedAttribute
    {
        #region Constructor

        /// <summary>
        /// Creates the attribute from its text value (null: the default).
        /// </summary>
        public BooleanAttribute(string id, string value, string[] labels)
            : base(id, typeof(bool), value, labels)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The typed value.
        /// </summary>
        public bool Value
        {
            get { return (bool)this.AsObject(); }
        }

        #endregion
    }
}
