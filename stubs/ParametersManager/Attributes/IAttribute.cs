// Stand-in for the host framework: the parameter manager's attribute contract (a typed value with events).
namespace ParametersManager.Valorizations.Attributes
{
    public delegate void IAttributeValueChangedHandler(object sender, IAttribute attribute);

    public interface IAttribute
    {
        string Id { get; }

        /// <summary>
        /// The typed value (bool, short, ushort, uint, int, double or string).
        /// </summary>
        object AsObject();

        /// <summary>
        /// The label of the value for a labelled attribute, otherwise the value as text.
        /// </summary>
        string AsString();

        bool AsBoolean();

        int AsInt();

        double AsDouble();

        /// <summary>
        /// The value in lower-case hex, no prefix.
        /// </summary>
        string AsHexString();

        /// <summary>
        /// The bytes of the typed value (UTF8 for a string).
        /// </summary>
        byte[] AsBytes();

        /// <summary>
        /// The plain value as text.
        /// </summary>
        string AsDisplayedValue();

        /// <summary>
        /// Converts the value to the declared type and stores it; ValueChanged is raised on a real change.
        /// </summary>
        /// <returns>false when the value cannot be converted</returns>
        bool ChangeFrom(object sender, object value);

        /// <summary>
        /// Parses the text (a label text too) and stores it.
        /// </summary>
        bool ChangeFromString(object sender, string value);

        /// <summary>
        /// Parses the hex text (with or without 0x) and stores it.
        /// </summary>
        bool ChangeFromHexString(object sender, string hex);

        /// <summary>
        /// The property attribute of that name, created on first ask as a Boolean false.
        /// </summary>
        IAttribute GetProperty(string name);

        event IAttributeValueChangedHandler ValueChanged;
    }
}
