// Stand-in for the host framework: the parameter manager's attribute declared as Int16.
namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute declared as Int16.
    /// </summary>
    public class Int16Attribute : ExtendedAttribute
    {
        #region Constructor

        /// <summary>
        /// Creates the attribute from its text value (null: the default).
        /// </summary>
        public Int16Attribute(string id, string value, string[] labels)
            : base(id, typeof(short), value, labels)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The typed value.
        /// </summary>
        public short Value
        {
            get { return (short)this.AsObject(); }
        }

        #endregion
    }
}
