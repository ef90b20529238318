using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// Base of the property-grid converters that offer a drop-down list of names read from the
  /// database. The text stays editable, so a name not in the list can still be typed.
  /// </summary>
  internal abstract class StandardValuesConverterBase : StringConverter
  {
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return false;
    }
  }
}
