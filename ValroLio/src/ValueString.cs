using System;

namespace ValroLio
{

    /// <summary>
    /// A mapping from generic type T to string.
    /// </summary>
    /// <remarks>When casting to a string, the Text property will be returned;
    /// when casting to an int, the Value converted to an int will be returned.
    /// </remarks>
    /// <typeparam name="T">The type that is associated with the Text.</typeparam>
    public class ValueString<T> : IValueString where T : IConvertible
    {
        /// <summary>
        /// Pairs a value with its display text. Neither argument is validated, so a null text makes
        /// ToString and the string conversion return null.
        /// </summary>
        public ValueString(T val, string txt)
        {
            Value = val;
            Text = txt;
        }

        public T Value { get; protected set; }

        public string Text { get; protected set; }

        public override string ToString()
        {
            return Text;
        }

        public int ToInt32()
        {
            // Convert.ToInt32 on an enum value yields its numeric value. For T types that cannot
            // convert it throws, such as an InvalidCastException.
            return Convert.ToInt32(Value);
        }

        public Type GetValueType()
        {
            // Reports the runtime type of Value. It throws if Value is null, which a reference
            // type T allows.
            return Value.GetType();
        }

        public object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Defines an implicit conversion of a <see cref="ValueString{T}"/> object to type <see cref="int"/>.
        /// </summary>
        /// <param name="obj">The <see cref="ValueString{T}"/> that provides the <see cref="Value"/> value.</param>
        /// <returns>An <see cref="int"/> converted from the <see cref="Value"/> value.</returns>
        static public implicit operator int(ValueString<T> obj)
        {
            // Implicit conversion, so an instance can be passed where an int is expected. A null
            // obj throws NullReferenceException.
            return obj.ToInt32();
        }

        /// <summary>
        /// Defines an implicit conversion of a <see cref="ValueString{T}"/> object to type <see cref="String"/> type.
        /// </summary>
        /// <param name="obj">The <see cref="ValueString{T}"/> that provides the <see cref="Text"/> value.</param>
        /// <returns>A <see cref="string"/> object whose value is  <see cref="Text"/> value.</returns>
        static public implicit operator string(ValueString<T> obj)
        {
            // This implicit conversion is what lets EnumXlator return entries as strings and
            // compare them to text with ==.
            return obj.Text;
        }
    }

    /// <summary>
    /// An int mapping to string.
    /// </summary>
    public class IndexString : IValueString
    {
        /// <summary>
        /// Non-generic counterpart for plain integer indices. Value is returned as is, with no
        /// conversion.
        /// </summary>
        public IndexString(int val, string txt)
        {
            Value = val;
            Text = txt;
        }

        public int Value { get; protected set; }

        public string Text { get; protected set; }

        public override string ToString()
        {
            return Text;
        }

        public int ToInt32()
        {
            return Value;
        }

        public Type GetValueType()
        {
            return Value.GetType();
        }

        public object GetValue()
        {
            return Value;
        }

        static public implicit operator int(IndexString obj)
        {
            return obj.Value;
        }

        /// <summary>
        /// A null obj throws here, as in the int conversion.
        /// </summary>
        static public implicit operator string(IndexString obj)
        {
            return obj.Text;
        }
    }
}
