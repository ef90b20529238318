using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Represents a Boolean value that supports three-valued logic.
    /// </summary>
    [Obsolete("This class is designed for compatibility with OracleClient only.")]
    internal partial struct OracleBoolean : IComparable, INullable, IXmlSerializable
    {
        /// <summary>
        /// Value equivalent to <c>false</c>.
        /// </summary>
        public static readonly OracleBoolean FalseValue = new OracleBoolean(false);
        /// <summary>
        /// Value that represents unknown.
        /// </summary>
        public static readonly OracleBoolean NullValue = new OracleBoolean(default(bool?));
        /// <summary>
        /// Value equivalent to <c>true</c>.
        /// </summary>
        public static readonly OracleBoolean TrueValue = new OracleBoolean(true);
        /// <summary>
        /// Value that represents true.
        /// </summary>
        public static readonly OracleBoolean TrueValueAlt = new OracleBoolean(true);
        /// <summary>
        /// Value that represents false.
        /// </summary>
        public static readonly OracleBoolean FalseValueAlt = new OracleBoolean(false);
        /// <summary>
        /// Null means unknown. A default-initialized OracleBoolean therefore has a null storedValue
        /// and behaves exactly like NullValue.
        /// </summary>
        private bool? storedValue;

        #region Constructors

        /// <overloads>
        /// Initializes a new instance of the <see cref="OracleBoolean"/> structure.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="OracleBoolean"/> structure
        /// that is the equivalent of the specified Boolean value.
        /// </summary>
        /// <param name="value">A Boolean value.</param>
        public OracleBoolean(bool value) : this((bool?)value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleBoolean"/> structure, using the specified integer value.
        /// </summary>
        /// <param name="value">An integer value.</param>
        /// <remarks>If value is 0, the <see cref="OracleBoolean"/> structure is set
        /// to false; otherwise, it is true.</remarks>        
        public OracleBoolean(int value) : this(value != 0)
        {
        }

        /// <summary>
        /// Both public constructors chain into this one, so NameUtil.CheckType runs on every
        /// construction, including the static fields, before the value is stored.
        /// </summary>
        internal OracleBoolean(bool? value)
        {
            NameUtil.CheckType(typeof(OracleBoolean));
            storedValue = value;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Performs a comparison of the <see cref="Boolean"/> value.
        /// </summary>
        /// <param name="value">An object that represents the <see cref="Boolean"/> value
        /// to compare with this instance.</param>
        /// <returns>1 if this instance is greater than <paramref name="value"/>
        /// - 1 if this instance is less than <paramref name="value"/>; 
        /// - 0 if both Values are equal</returns>
        /// <exception cref="ArgumentException">value is not of type <see cref="Boolean"/>.</exception>
        public int CompareTo(object value)
        {
            // Only a boxed OracleBoolean is accepted. Null and a boxed bool both throw
            // ArgumentException instead of being compared.
            if (value == null || value.GetType() != typeof(OracleBoolean))
            {
                throw new ArgumentException("obj");
            }

            OracleBoolean bool3 = (OracleBoolean)value;
            return this.CompareValue(bool3);
        }

#endregion

#region Comparison

        /// <summary>
        /// Compares the current instance with a second instance of the same type.
        /// </summary>
        /// <param name="value">The value to compare with the current instance.</param>
        /// <returns>
        /// A signed number indicating the relative values of the current instance 
        /// and the <paramref name="value"/> parameter.
        /// </returns>
        public int CompareValue(OracleBoolean value)
        {
            // Unknown sorts below both known values, and two unknowns compare as equal. For
            // example, Null against False gives -1, False against Null gives 1, and False against
            // True gives a negative number because bool orders false before true.
            if (!storedValue.HasValue)
            {
                if (value.storedValue.HasValue)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else if (!value.storedValue.HasValue)
            {
                return 1;
            }
            else
            {
                // Both sides are known on this branch, so value.GetValue() cannot throw here.
                return storedValue.Value.CompareTo(value.GetValue());
            }
        }

        /// <summary>
        /// Determines whether the current instance is exactly equal to a specified <see cref="Object"/>.
        /// </summary>
        /// <param name="value">The value to compare with the current instance.</param>
        /// <returns><c>true</c> if <paramref name="value"/> is the same type as the current instance 
        /// and has exactly the same value; otherwise, <c>false</c>. If <paramref name="value"/> is <c>false</c>, 
        /// this method also returns <c>false</c> indicating that the <see cref="OracleBoolean"/> structures 
        /// do not represent the same value.</returns>
        public override bool Equals(object value)
        {
            // A boxed bool never equals an OracleBoolean, even when it holds the same truth value.
            if (!(value is OracleBoolean))
            {
                return false;
            }
            else
            {
                OracleBoolean bool3 = (OracleBoolean)value;
                // Two unknowns count as equal here, while the Equal operator returns NullValue for
                // them. This branch must stay ahead of the call below, because
                // Equal(...).GetValue() throws InvalidOperationException when either side is
                // unknown.
                if (bool3.IsNull() || this.IsNull())
                {
                    return bool3.IsNull() && this.IsNull();
                }
                else
                {
                    return Equal(this, bool3).GetValue();
                }
            }
        }

        /// <summary>
        /// Returns the hash code for the current instance.
        /// </summary>
        /// <returns>A hash code for the current instance.</returns>
        public override int GetHashCode()
        {
            // Instances that are equal by Equals always share the same storedValue, so their hash
            // codes agree. Every unknown value hashes the same as every other unknown.
            return storedValue.GetHashCode();
        }

#endregion

#region Conversions

        /// <summary>
        /// Integer text is tried first, using the invariant culture: zero gives false and any other
        /// number gives true, so "0" is false and "2" or "-1" is true. Text that is not an integer,
        /// such as "True" or "false", falls back to bool.Parse. Parse never produces an unknown
        /// value: "Null" and other text throw FormatException, and null input ends in
        /// ArgumentNullException from bool.Parse.
        /// </summary>
        public static OracleBoolean Parse(string value)
        {
            try
            {
                return new OracleBoolean(int.Parse(value, CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                // Exact types are compared, so only these three exceptions fall through to
                // bool.Parse; any other exception, including a derived type, is rethrown. An
                // out-of-range number such as "99999999999" reaches bool.Parse and then fails with
                // FormatException.
                if ((object)ex.GetType() != typeof(ArgumentNullException) && (object)ex.GetType() != typeof(FormatException) && (object)ex.GetType() != typeof(OverflowException))
                {
                    throw;
                }

                return new OracleBoolean(bool.Parse(value));
            }
        }


        /// <summary>
        /// Converts the current instance to a <see cref="String"/>.
        /// </summary>
        /// <returns>A <see cref="String"/> value containing the word "True" or "False",
        /// depending on the value of this instance, 
        /// or the word "Null" if the value is unknown.</returns> 
        public override string ToString()
        {
            if (this.IsNull())
            {
                return "Null";
            }

            // bool ignores the culture argument and always yields "True" or "False", which Parse
            // reads back through bool.Parse.
            return storedValue.Value.ToString(CultureInfo.CurrentCulture);
        }

#endregion

#region Operators

        /// <summary>
        /// Calculates the result of AND operation.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a AND operation.</param>
        /// <param name="value2">The value to use as the second operand for a AND operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of AND operation.</returns>
        public static OracleBoolean AndValues(OracleBoolean value1, OracleBoolean value2)
        {
            return And(value1, value2);
        }

        /// <summary>
        /// Calculates the result of EQ operation.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a EQ operation.</param>
        /// <param name="value2">The value to use as the second operand for a EQ operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of EQ operation.</returns>
        public static OracleBoolean EqualValues(OracleBoolean value1, OracleBoolean value2)
        {
            return Equal(value1, value2);
        }

        /// <summary>
        /// Calculates the result of NEQ operation.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a NEQ operation.</param>
        /// <param name="value2">The value to use as the second operand for a NEQ operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of NEQ operation.</returns>
        public static OracleBoolean NotEqualValues(OracleBoolean value1, OracleBoolean value2)
        {
            return NotEqual(value1, value2);
        }

        /// <summary>
        /// Calculates the result of NOT operation.
        /// </summary>
        /// <param name="value">The value to use as the operand for a NOT operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of NOT operation.</returns>
        public static OracleBoolean Not(OracleBoolean value)
        {
            return LogicalNot(value);
        }

        /// <summary>
        /// Calculates the result of OR operation.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a OR operation.</param>
        /// <param name="value2">The value to use as the second operand for a OR operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of OR operation.</returns>
        public static OracleBoolean OrValues(OracleBoolean value1, OracleBoolean value2)
        {
            return Or(value1, value2);
        }

        /// <summary>
        /// Calculates the result of XOR operation.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a XOR operation.</param>
        /// <param name="value2">The value to use as the second operand for a XOR operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of XOR operation.</returns>
        public static OracleBoolean XorValues(OracleBoolean value1, OracleBoolean value2)
        {
            return Xor(value1, value2);
        }

        /// <summary>
        /// Calculates the result of negation.
        /// </summary>
        /// <param name="value">The value to use as the operand for a negation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of negation.</returns>
        public static OracleBoolean Negate(OracleBoolean value)
        {
            return LogicalNot(value);
        }

        #endregion

#region Unary Operators

        /// <summary>
        /// Negation.
        /// </summary>
        /// <param name="value">The value to use as the operand for a negation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of negation.</returns>
        [SpecialName]
        public static OracleBoolean LogicalNot(OracleBoolean value)
        {
            // An unknown operand is returned unchanged, so negation keeps it unknown.
            if (value.IsNull())
            {
                return value;
            }
            else
            {
                return new OracleBoolean(!value.GetValue());
            }
        }

        /// <summary>
        /// Logical AND.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical AND operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical AND operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical AND.</returns>
        [SpecialName]
        public static OracleBoolean And(OracleBoolean value1, OracleBoolean value2)
        {
            // Any unknown operand makes the result unknown, including false AND unknown.
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.GetValue() & value2.GetValue());
            }
        }

        /// <summary>
        /// Logical OR.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical OR operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical OR operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical OR.</returns>
        [SpecialName]
        public static OracleBoolean Or(OracleBoolean value1, OracleBoolean value2)
        {
            // Any unknown operand makes the result unknown, including true OR unknown.
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.GetValue() | value2.GetValue());
            }
        }

        /// <summary>
        /// Logical exclusive OR.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical exclusive OR operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical exclusive OR operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical exclusive OR.</returns>
        [SpecialName]
        public static OracleBoolean Xor(OracleBoolean value1, OracleBoolean value2)
        {
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.GetValue() ^ value2.GetValue());
            }
        }

        /// <summary>
        /// Logical equality.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical equality operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical equality operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical equality.</returns>
        [SpecialName]
        public static OracleBoolean Equal(OracleBoolean value1, OracleBoolean value2)
        {
            // Unknown compared with unknown also yields unknown, not true; Equals is the member
            // that treats two unknowns as equal.
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.GetValue() == value2.GetValue());
            }
        }

        /// <summary>
        /// Logical inequality.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical inequality operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical inequality operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical inequality.</returns>
        [SpecialName]
        public static OracleBoolean NotEqual(OracleBoolean value1, OracleBoolean value2)
        {
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.GetValue() != value2.GetValue());
            }
        }

        /// <summary>
        /// Logical greater than.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical greater than operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical greater than operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical greater than.</returns>
        [SpecialName]
        public static OracleBoolean GreaterThan(OracleBoolean value1, OracleBoolean value2)
        {
            // Ordering uses ToByte, where false is 0 and true is 1, so GreaterThan(TrueValue,
            // FalseValue) is true. The null check above keeps ToByte from throwing.
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.ToByte() > value2.ToByte());
            }
        }

        /// <summary>
        /// Logical greater than or equal.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical greater than or equal operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical greater than or equal operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical greater than or equal.</returns>
        [SpecialName]
        public static OracleBoolean GreaterThanOrEqual(OracleBoolean value1, OracleBoolean value2)
        {
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.ToByte() >= value2.ToByte());
            }
        }

        /// <summary>
        /// Logical less than.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical less than operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical less than operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical less than.</returns>
        [SpecialName]
        public static OracleBoolean LessThan(OracleBoolean value1, OracleBoolean value2)
        {
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.ToByte() < value2.ToByte());
            }
        }

        /// <summary>
        /// Logical less than or equal.
        /// </summary>
        /// <param name="value1">The value to use as the first operand for a logical less than or equal operation.</param>
        /// <param name="value2">The value to use as the second operand for a logical less than or equal operation.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that is the result of logical less than or equal.</returns>
        [SpecialName]
        public static OracleBoolean LessThanOrEqual(OracleBoolean value1, OracleBoolean value2)
        {
            if (value1.IsNull() || value2.IsNull())
            {
                return NullValue;
            }
            else
            {
                return new OracleBoolean(value1.ToByte() <= value2.ToByte());
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="OracleBoolean"/> structure is <c>true</c>.
        /// </summary>
        /// <param name="value">An <see cref="OracleBoolean"/> structure.</param>
        /// <returns><c>true</c> if <paramref name="value"/>.<see cref="IsTrue()"/> is <c>true</c>; otherwise, <c>false</c>.</returns>
        [SpecialName]
        public static bool OperatorTrue(OracleBoolean value)
        {
            // For an unknown value, both OperatorTrue and OperatorFalse return false.
            return value.IsTrue();
        }

        /// <summary>
        /// Indicates whether the <see cref="OracleBoolean"/> structure is <c>false</c>.
        /// </summary>
        /// <param name="value">An <see cref="OracleBoolean"/> structure.</param>
        /// <returns><c>true</c> if <paramref name="value"/>.<see cref="IsFalse()"/> is <c>true</c>; otherwise, <c>false</c>.</returns>
        [SpecialName]
        public static bool OperatorFalse(OracleBoolean value)
        {
            return value.IsFalse();
        }
#endregion

        #region Explicit conversions to OracleBoolean

        /// <summary>
        /// Explicitly converts a <see cref="Boolean"/> instance to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Boolean"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromBoolean(bool value)
        {
            return new OracleBoolean(value);
        }

        /// <summary>
        /// Explicitly converts a <see cref="String"/> instance to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="String"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        /// <exception cref="FormatException">The value is not a valid representation of a logical constant.</exception>
        [SpecialName]
        public static OracleBoolean FromString(string value)
        {
            return OracleBoolean.Parse(value);
        }

        /// <summary>
        /// Explicitly converts a <see cref="NumberValue"/> instance to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="NumberValue"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromNumericValue(NumberValue value)
        {
            return new OracleBoolean(NumberValue.NotEqual(value, NumberValue.FromInt(0)));
        }        

        /// <summary>
        /// Explicitly converts a <see cref="Byte"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Byte"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromByte(byte value)
        {
            return new OracleBoolean(value != 0);
        }

        /// <summary>
        /// Explicitly converts a <see cref="Int16"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Int16"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromShort(short value)
        {
            return new OracleBoolean(value != 0);
        }

        /// <summary>
        /// Explicitly converts an <see cref="Int32"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Int32"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromInt(int value)
        {
            return new OracleBoolean(value != 0);
        }

        /// <summary>
        /// Explicitly converts an <see cref="Int64"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Int64"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromLong(long value)
        {
            return new OracleBoolean(value != 0L);
        }

        /// <summary>
        /// Explicitly converts a <see cref="Single"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Single"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromFloat(float value)
        {
            // A NaN argument compares unequal to zero and so becomes true, while negative zero
            // equals zero and becomes false.
            return new OracleBoolean(value != 0f);
        }

        /// <summary>
        /// Explicitly converts a <see cref="Double"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Double"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromDouble(double value)
        {
            return new OracleBoolean(value != 0d);
        }

        /// <summary>
        /// Explicitly converts a <see cref="Decimal"/> value to an <see cref="OracleBoolean"/> structure.
        /// </summary>
        /// <param name="value">A <see cref="Decimal"/> value.</param>
        /// <returns>An <see cref="OracleBoolean"/> structure that corresponds to <paramref name="value"/>.</returns>
        [SpecialName]
        public static OracleBoolean FromDecimal(decimal value)
        {
            return new OracleBoolean(value != 0m);
        }

#endregion

#region Explicit conversions from OracleBoolean

        /// <summary>
        /// Explicitly converts an <see cref="OracleBoolean"/> structure to a <see cref="Boolean"/>.
        /// </summary>
        /// <param name="value">An <see cref="OracleBoolean"/> structure.</param>
        /// <returns>A <see cref="Boolean"/> value.</returns>
        /// <exception cref="InvalidOperationException">The value of <paramref name="value"/> is unknown.</exception>
        [SpecialName]
        public static bool ToBoolean(OracleBoolean value)
        {
            // Throws InvalidOperationException when the value is unknown.
            return value.GetValue();
        }

        #endregion

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // The value is assigned only when the element is not a null element; for a null
            // element, the instance keeps whatever it held before. Element text goes through
            // Parse, so digits such as "1" read as true just as "True" does.
            if (!NameUtil.IsNullElement(reader))
            {
                var bool4 = OracleBoolean.Parse(reader.ReadElementString());
                // Only the field is copied, which updates this instance in place.
                storedValue = bool4.storedValue;
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Unknown is written as a null element and a known value as "True" or "False", which
            // ReadXml turns back into the same value.
            if (this.IsNull())
            {
                NameUtil.WriteNullElement(writer);
            }
            else
            {
                writer.WriteString(ToString());
            }
        }

        #endregion

#region Methods

        /// <summary>
        /// Indicates whether the calls to the current instance
        /// will be evaluated as <c>false</c>.
        /// </summary>
        /// <returns><c>true</c> if the value is <c>false</c>. 
        /// <c>false</c> in all other cases.</returns>
        [SpecialName]
        public bool IsFalse()
        {
            // Returns false for an unknown value, so IsFalse and IsTrue can both be false at once.
            return storedValue.HasValue && !storedValue.Value;
        }

        /// <summary>
        /// Indicates whether the calls to the current instance
        /// will be evaluated as <c>null</c>.
        /// </summary>
        /// <returns><c>true</c> if the value is <c>null</c> or the value is unknown. 
        /// <c>false</c> in all other cases.</returns>
        bool INullable.IsNull
        {
            [SpecialName]
            get
            {
                return !storedValue.HasValue;
            }
        }

        /// <summary>
        /// Indicates whether the current instance
        /// is evaluated as <c>true</c>.
        /// </summary>
        /// <returns><c>true</c> if the value is <c>true</c>. 
        /// <c>false</c> in all other cases.</returns>
        [SpecialName]
        public bool IsTrue()
        {
            return storedValue.HasValue && storedValue.Value;
        }

        /// <summary>
        /// Indicates whether the value of the current instance.
        /// </summary>
        /// <returns>A <see cref="Boolean"/> value.</returns>
        /// <exception cref="InvalidOperationException">An attempt was made to transfer a value when the value is <c>null</c> or unknown.</exception>
        [SpecialName]
        public bool GetValue()
        {
            // Every operator checks for unknown before calling this, so a direct caller such as
            // ToBoolean is what reaches this throw.
            if (!storedValue.HasValue)
            {
                throw new InvalidOperationException();
            }            
            return storedValue.Value;
        }

        /// <summary>
        /// Returns an integer that corresponds to the boolean value.
        /// </summary>
        /// <returns>An integer that corresponds to the boolean value.</returns>
        [SpecialName]
        public byte ToByte()
        {
            // Maps false to 0 and true to 1 for the ordering operators. An unknown value throws
            // InvalidOperationException.
            if (storedValue.HasValue)
            {
                if (!storedValue.Value)
                {
                    return (byte)0;
                }
                else
                {
                    return (byte)1;
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

#endregion
    }
}
