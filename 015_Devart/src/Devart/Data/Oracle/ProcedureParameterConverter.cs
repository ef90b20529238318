/*
 * Design-time converter that turns an OracleParameter into an InstanceDescriptor, so the designer
 * serializer emits a constructor call for it. The if/else chain tests conditions from the widest
 * constructor overload to the narrowest, and the first matching branch wins, so the generated code
 * uses the shortest overload that still carries every property differing from its default. If that
 * overload cannot be found by reflection, no other branch is tried and the base converter is used.
 * Values of other types, and targets other than InstanceDescriptor, also go to the base converter.
 */
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using System;
using System.Data;
using Devart.Common;

namespace Devart.Data.Oracle
{
	internal class ProcedureParameterConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Advertising InstanceDescriptor lets the designer serializer request it from ConvertTo.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null target type throws instead of reaching the base class.
			if (destinationType == null)
				throw new ArgumentException(ErrorMessages.GetString("InvalidDestinationType"));

			if (destinationType == typeof(InstanceDescriptor))
			{
				if (value is OracleParameter)
				{
					OracleParameter param = (OracleParameter)value;
					object iValue = param.Value;
					// For BFile, Blob, LongRaw, Raw and Cursor parameters the value is dropped to
					// null, so it is never written into generated code; the parameter's own Value
					// is not changed.
					if (param.OracleDbType ==  OracleDbType.BFile ||
						param.OracleDbType == OracleDbType.Blob ||
						param.OracleDbType == OracleDbType.LongRaw ||
						param.OracleDbType == OracleDbType.Raw ||
						param.OracleDbType == OracleDbType.Cursor)
						iValue = null;
					// SourceColumnNullMapping appears only in the widest overload, so a true flag
					// forces the thirteen-argument constructor even when every other property has
					// its default.
					if (param.SourceColumnNullMapping)
					{
						ConstructorInfo info1 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType), typeof(int),
                                        typeof(ParameterDirection), typeof(bool), typeof(byte), typeof(byte), typeof(string), typeof(DataRowVersion), typeof(bool), typeof(object), 
                                        typeof(int), typeof(string) });
						if (info1 != null)
							return new InstanceDescriptor(info1, new object[]
                                { 
                                    param.ParameterName, 
                                    param.OracleDbType, 
                                    param.Size, 
                                    param.Direction, 
                                    param.IsNullable,
                                    param.Precision, 
                                    param.Scale, 
                                    param.SourceColumn, 
                                    param.SourceVersion, 
                                    param.SourceColumnNullMapping,
									iValue,
                                    param.Offset, 
                                    param.ObjectTypeName
                                });						
					}
					else if (param.Offset != 0 || !StringUtil.isNull(param.ObjectTypeName))
					{
						// Offset and ObjectTypeName are the last two arguments of this
						// twelve-argument overload; it omits only the null-mapping flag, which is
						// false on this path.
						ConstructorInfo info2 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType), typeof(int), 
                                        typeof(ParameterDirection), typeof(bool), typeof(byte), typeof(byte), typeof(string), typeof(DataRowVersion), typeof(object), 
                                        typeof(int), typeof(string) });
						if (info2 != null)
							return new InstanceDescriptor(info2, new object[]
                                { 
                                    param.ParameterName, 
                                    param.OracleDbType, 
                                    param.Size, 
                                    param.Direction, 
                                    param.IsNullable,
                                    param.Precision, 
                                    param.Scale, 
                                    param.SourceColumn, 
                                    param.SourceVersion, 
									iValue,
                                    param.Offset, 
                                    param.ObjectTypeName
                                });							
					}
					else if (param.SourceVersion != DataRowVersion.Current || param.Precision != 0 ||
						param.Scale != 0 || !param.IsNullable || param.Direction != ParameterDirection.Input ||
						iValue != null && param.OracleDbType != OracleDbType.VarChar ||
						param.SourceColumn != string.Empty && iValue != null || param.Size != 0 && iValue != null)
					{
						// Reached when the version, precision, scale, nullability or direction
						// differs from its default, or a value must be kept. Because && binds
						// tighter than ||, a value alone triggers this overload only for a
						// non-VarChar type, or together with a source column or non-zero size.
						// Example: "p1", Number, value 5 lands here; "p1", VarChar, value "x",
						// size 0, no source column does not.
						ConstructorInfo info3 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType), typeof(int), 
                                        typeof(ParameterDirection), typeof(bool), typeof(byte), typeof(byte), typeof(string), typeof(DataRowVersion), typeof(object)});
						if (info3 != null)
							return new InstanceDescriptor(info3, new object[] 
                                { 
                                    param.ParameterName, 
                                    param.OracleDbType, 
                                    param.Size, 
                                    param.Direction, 
                                    param.IsNullable,
                                    param.Precision, 
                                    param.Scale, 
                                    param.SourceColumn, 
                                    param.SourceVersion,
									iValue 
                                 });
					}
					else if (param.SourceColumn != string.Empty)
					{
						// On this path a non-empty source column implies the value is null;
						// otherwise the previous condition would have matched. That is why the
						// value is left out.
						ConstructorInfo info2 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType), typeof(int), typeof(string) });
						if (info2 != null)
							return new InstanceDescriptor(info2, new object[] { param.ParameterName, param.OracleDbType, param.Size, param.SourceColumn });							
					}
					else if (param.Size != 0)
					{
						// Size is non-zero and the value is null, so name, type and size are
						// enough.
						ConstructorInfo info2 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType), typeof(int) });
						if (info2 != null)
							return new InstanceDescriptor(info2, new object[] { param.ParameterName, param.OracleDbType, param.Size });							
					}
					else if (param.OracleDbType != OracleDbType.VarChar)
					{
						// The only non-default left is the type itself.
						ConstructorInfo info3 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType) });
						if (info3 != null)
							return new InstanceDescriptor(info3, new object[] { param.ParameterName, param.OracleDbType });							
					}
					else
					{
						// VarChar with all other properties at their defaults: only the name and
						// the value are emitted. In the "p1"/"x" example above this gives new
						// OracleParameter("p1", "x").
						ConstructorInfo info1 = typeof(OracleParameter).GetConstructor(new Type[] { typeof(string), typeof(object) });
						if (info1 != null)
							return new InstanceDescriptor(info1, new object[] { param.ParameterName, iValue });
					}
				}
			}
			// Also reached when a selected branch finds no matching constructor.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
