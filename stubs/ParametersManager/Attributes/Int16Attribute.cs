// Stand-in for the host framework: the parameter manager's attribute declared as Int16.
namespace ParametersManager.Valorizations.Attributes
{
    public class Int16Attribute : ExtendedAttribute
    {
        #region Constructor

        public Int16Attribute(string id, string value, string[] labels)
            : base(id, typeof(short), value, labels)
        {
        }

        #endregion

        #region Properties

        public short Value
        {
            get { return (short)this.AsObject(); }
        }

        #endregion
    }
}
