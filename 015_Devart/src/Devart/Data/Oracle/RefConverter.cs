using System;
using System.ComponentModel;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>Shows a REF (OracleRef) as its hex text in property grids and reads it back from that text.</summary>
  internal class RefConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
        return ((string)value).Length == 0 ? OracleRef.Null : new OracleRef((string)value);
      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string) && value is OracleRef)
        return ((OracleRef)value).ToString() ?? "";
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
