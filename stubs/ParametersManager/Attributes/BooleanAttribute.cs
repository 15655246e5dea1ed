// Stand-in for the host framework: the parameter manager's attribute declared as Boolean.
namespace ParametersManager.Valorizations.Attributes
{
    public class BooleanAttribute : ExtendedAttribute
    {
        #region Constructor

        public BooleanAttribute(string id, string value, string[] labels)
            : base(id, typeof(bool), value, labels)
        {
        }

        #endregion

        #region Properties

        public bool Value
        {
            get { return (bool)this.AsObject(); }
        }

        #endregion
    }
}
