// Stand-in for the host framework: the parameter manager's attribute (declared type, value, optional labels).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute with a declared type, a value of that type and optional labels (label i names value i).
    /// </summary>
    public class ExtendedAttribute : IExtendedAttribute
    {
        #region Fields

        private readonly Type type;

        private readonly string[] labels;

        private readonly Dictionary<string, IAttribute> properties = new Dictionary<string, IAttribute>();

        private object value;

        #endregion

        #region Constructor

        public ExtendedAttribute(string id, Type type, string value, string[] labels)
        {
            this.Id = id;
            this.type = type;
            this.labels = labels;
            this.value = type == typeof(string) ? string.Empty : Activator.CreateInstance(type);
            if (value != null && !this.TryConvert(value, out this.value))
            {
                throw new FormatException("attribute " + id + ": '" + value + "' is not a " + type.Name);
            }
        }

        #endregion

        #region IAttribute

        public string Id { get; }

        public event IAttributeValueChangedHandler ValueChanged;

        public object AsObject()
        {
            return this.value;
        }

        public string AsString()
        {
            if (this.labels != null && !(this.value is string) && !(this.value is bool))
            {
                double index = Convert.ToDouble(this.value, CultureInfo.InvariantCulture);
                if (index >= 0 && index < this.labels.Length && index == Math.Floor(index))
                {
                    return this.labels[(int)index];
                }
            }
            return this.AsDisplayedValue();
        }

        public bool AsBoolean()
        {
            object converted;
            return this.value is bool ? (bool)this.value : ConvertTo(this.value, typeof(bool), null, out converted) && (bool)converted;
        }

        public int AsInt()
        {
            return Convert.ToInt32(this.value, CultureInfo.InvariantCulture);
        }

        public double AsDouble()
        {
            return Convert.ToDouble(this.value, CultureInfo.InvariantCulture);
        }

        public string AsHexString()
        {
            switch (this.value)
            {
                case bool b:
                    return b ? "1" : "0";
                case double d:
                    return ((long)Math.Round(d)).ToString("x", CultureInfo.InvariantCulture);
                case string s:
                    return BitConverter.ToString(Encoding.UTF8.GetBytes(s)).Replace("-", string.Empty).ToLowerInvariant();
                default:
                    return ((IFormattable)this.value).ToString("x", CultureInfo.InvariantCulture);
            }
        }

        public byte[] AsBytes()
        {
            switch (this.value)
            {
                case bool b:
                    return BitConverter.GetBytes(b);
                case short s:
                    return BitConverter.GetBytes(s);
                case ushort us:
                    return BitConverter.GetBytes(us);
                case uint ui:
                    return BitConverter.GetBytes(ui);
                case int i:
                    return BitConverter.GetBytes(i);
                case double d:
                    return BitConverter.GetBytes(d);
                default:
                    return Encoding.UTF8.GetBytes((string)this.value);
            }
        }

        public string AsDisplayedValue()
        {
            return Convert.ToString(this.value, CultureInfo.InvariantCulture);
        }

        public bool ChangeFrom(object sender, object value)
        {
            object converted;
            if (!this.TryConvert(value, out converted))
            {
                return false;
            }
            bool changed = !converted.Equals(this.value);
            this.value = converted;
            if (changed)
            {
                this.RaiseValueChanged(sender);
            }
            return true;
        }

        public bool ChangeFromString(object sender, string value)
        {
            return this.ChangeFrom(sender, value);
        }

        public bool ChangeFromHexString(object sender, string hex)
        {
            string digits = hex.Trim();
            if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                digits = digits.Substring(2);
            }
            ulong number;
            return ulong.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number)
                && this.ChangeFrom(sender, number);
        }

        public IAttribute GetProperty(string name)
        {
            lock (this.properties)
            {
                IAttribute property;
                if (!this.properties.TryGetValue(name, out property))
                {
                    property = new BooleanAttribute(name, null, null);
                    this.properties[name] = property;
                }
                return property;
            }
        }

        #endregion

        #region Host side

        internal void RaiseValueChanged(object sender)
        {
            IAttributeValueChangedHandler handler = this.ValueChanged;
            if (handler != null)
            {
                handler(sender, this);
            }
        }

        #endregion

        #region Conversion

        private bool TryConvert(object input, out object result)
        {
            return ConvertTo(input, this.type, this.labels, out result);
        }

        /// <summary>
        /// Converts a value to a type: a string is parsed (label text, "0x" hex, True/False, number),
        /// numbers are rounded into integer types, a bool becomes 1/0 and a number becomes a bool when not 0.
        /// </summary>
        private static bool ConvertTo(object input, Type type, string[] labels, out object result)
        {
            result = null;
            if (input == null)
            {
                return false;
            }
            if (type == typeof(string))
            {
                result = Convert.ToString(input, CultureInfo.InvariantCulture);
                return true;
            }
            string text = input as string;
            if (text != null)
            {
                text = text.Trim();
                int index = labels == null ? -1 : Array.IndexOf(labels, text);
                ulong hex;
                bool flag;
                double number;
                if (index >= 0)
                {
                    input = index;
                }
                else if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    && ulong.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex))
                {
                    input = hex;
                }
                else if (bool.TryParse(text, out flag))
                {
                    input = flag;
                }
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    input = number;
                }
                else
                {
                    return false;
                }
            }
            try
            {
                if (type == typeof(bool))
                {
                    result = input is bool ? input : Convert.ToDouble(input, CultureInfo.InvariantCulture) != 0;
                }
                else
                {
                    result = Convert.ChangeType(input, type, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is OverflowException || e is FormatException)
            {
                return false;
            }
        }

        #endregion
    }
}
