/*
 * Lets the designer serialize SshOptions as a call to its ten-argument constructor, and hands
 * every other conversion to ExpandableObjectConverter, which also shows the options as expandable
 * sub-properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace Devart.Data.Oracle
{
    internal class SshOptionsConverter : ExpandableObjectConverter
    {
        public SshOptionsConverter()
        {
        }

        /// <summary>
        /// Advertising InstanceDescriptor is what lets designer code generation ask ConvertTo for a
        /// constructor call.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A null destination throws ArgumentException before anything else. Values come from the
        /// public getters, so null text fields are written out as empty strings.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentException("Invalid destination type");

            if (destinationType == typeof(InstanceDescriptor) && value is SshOptions)
            {
                SshOptions options = (SshOptions)value;
                // Must list the ten-argument constructor's parameter types in order; if no
                // constructor matches, GetConstructor returns null and the base converter handles
                // the value instead.
                Type[] types = new Type[]
                {
                    typeof(string),
                    typeof(int),
                    typeof(string),
                    typeof(string),
                    typeof(string),
                    typeof(string),
                    typeof(string),
                    typeof(SshAuthenticationType),
                    typeof(string),
                    typeof(bool)
                };
                ConstructorInfo constructor = typeof(SshOptions).GetConstructor(types);
                if (constructor != null)
                {
                    // Same order as the types above, one value per parameter.
                    object[] values = new object[]
                    {
                        options.Host,
                        options.Port,
                        options.User,
                        options.Password,
                        options.CipherList,
                        options.PrivateKey,
                        options.Passphrase,
                        options.AuthenticationType,
                        options.HostKey,
                        options.StrictHostKeyChecking
                    };
                    return new InstanceDescriptor(constructor, values);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
