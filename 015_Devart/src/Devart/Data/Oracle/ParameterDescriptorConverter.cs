/*
 * Design-time converter that lets the code serializer rebuild an OracleLoaderColumn as a
 * constructor call. Only the InstanceDescriptor target is handled here; every other target, and
 * every value that is not an OracleLoaderColumn, goes to ExpandableObjectConverter.
 */
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.ComponentModel.Design;
using System.ComponentModel;
using System;
using System.Reflection;

namespace Devart.Data.Oracle
{
    internal class ParameterDescriptorConverter : ExpandableObjectConverter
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
			// A null target type throws at once instead of reaching the base class.
			if (destinationType == null)
				throw new ArgumentException(ErrorMessages.GetString("InvalidDestinationType"));

			if (destinationType == typeof(InstanceDescriptor))
			{
				if (value is OracleLoaderColumn)
				{
					OracleLoaderColumn descriptor = (OracleLoaderColumn)value;

					// Looks up the six-argument constructor: name, OracleDbType, three ints,
					// format string.
					ConstructorInfo info1 = typeof(OracleLoaderColumn).GetConstructor(new Type[] { typeof(string), typeof(OracleDbType), typeof(int), typeof(int), typeof(int), typeof(string) });
					// The second and third int arguments are always 0. Example: a column "ID" of
					// type Number with Size 10 and FormatString null becomes new
					// OracleLoaderColumn("ID", Number, 10, 0, 0, null).
					if (info1 != null)
						return new InstanceDescriptor(info1, new object[]
                                { 
                                    descriptor.Name, 
                                    descriptor.DbType, 
                                    descriptor.Size,
                                    0, 
                                    0, 
                                    descriptor.FormatString
                                });
				}
			}

			// Values that are not a OracleLoaderColumn, or have no matching constructor, fall
			// back to the default expandable-object conversion.
			return base.ConvertTo(context, culture, value, destinationType);
		}
    }
}
