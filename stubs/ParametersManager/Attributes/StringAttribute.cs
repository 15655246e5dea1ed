// Stand-in for the host framework: the parameter manager's attribute declared as String.
namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute declared as String.
    /// </summary>
    public class StringAttribute : ExtendedAttribute
    {
        #region Constructor

        /// <summary>
        /// Creates the attribute from its text value (null: the default).
        /// </summary>
        public StringAttribute(string id, string value, string[] labels)
            : base(id, typeof(string), value, labels)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The typed value.
        /// </summary>
        public string Value
        {
            get { return (string)this.AsObject(); }
        }

        #endregion
    }
}
