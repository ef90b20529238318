/*
 * Lets the designer's code serializer rebuild a HelpTooltip by calling its public parameterless
 * constructor. It reports InstanceDescriptor as a supported target and produces one only for
 * HelpTooltip values, leaving every other conversion to the base converter.
 */
namespace VelneNo.Design
{
    internal class ConstructorDescriptorConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            // InstanceDescriptor is claimed for any value here; ConvertTo still falls back to the
            // base for values that are not HelpTooltip.
            if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) 
                            && typeof(VelneNo.Editor.HelpTooltip).IsInstanceOfType(value)))
            {
                System.Reflection.ConstructorInfo constructor = typeof(VelneNo.Editor.HelpTooltip).GetConstructor(new System.Type[0]);
                // When no public parameterless constructor exists, GetConstructor returns null and
                // the base conversion runs instead.
                if ((constructor != null))
                {
                    // isComplete is false, so the serializer must still write the object's
                    // settable properties after constructing it; the null argument list matches
                    // the empty constructor signature.
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, null, false);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
