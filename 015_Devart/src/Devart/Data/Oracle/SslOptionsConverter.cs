/*
 * Lets the designer serialize SslOptions as a call to its four-string constructor and leaves other
 * conversions to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace Devart.Data.Oracle
{
    internal class SslOptionsConverter : ExpandableObjectConverter
    {
        public SslOptionsConverter()
        {
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentException("Invalid destination type");

            if (destinationType == typeof(InstanceDescriptor) && value is SslOptions)
            {
                SslOptions options = (SslOptions)value;
                // Must match the four-string constructor's parameters; if none is found the base
                // converter handles the value.
                Type[] types = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) };
                ConstructorInfo constructor = typeof(SslOptions).GetConstructor(types);
                if (constructor != null)
                {
                    // Taken through the getters, so unset fields are written as empty strings, in
                    // constructor order.
                    object[] values = new object[] { options.Cert, options.Key, options.ServerCertDN, options.WalletPath };
                    return new InstanceDescriptor(constructor, values);
                }
            }
            // Reached for any other destination type, any other value type, or a missing
            // constructor.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
