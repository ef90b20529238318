namespace VelneNo.Design
{
    /// <summary>
    /// Lets the designer write a ColorStyle into code: it is built with its parameterless
    /// constructor and its properties are then set one by one.
    /// </summary>
    internal class ColorStyleConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)
                && value is VelneNo.Editor.ColorStyle)
            {
                System.Reflection.ConstructorInfo constructor = typeof(VelneNo.Editor.ColorStyle).GetConstructor(new System.Type[0]);
                if (constructor != null)
                {
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, null, false);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
