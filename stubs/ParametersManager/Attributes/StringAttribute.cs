// Stand-in for the host framework: the parameter manager's attribute declared as String.
namespace ParametersManager.Valorizations.Attributes
{
    public class StringAttribute : ExtendedAttribute
    {
        #region Constructor

        public StringAttribute(string id, string value, string[] labels)
            : base(id, typeof(string), value, labels)
        {
        }

        #endregion

        #region Properties

        public string Value
        {
            get { return (string)this.AsObject(); }
        }

        #endregion
    }
}
