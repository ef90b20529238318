using System.Collections;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>An object type listed by the objects wizard: its owner and name (as quoted when needed), its attributes once loaded and the ones ticked.</summary>
  internal class ObjectTypeInfo
  {
    public string Owner;
    public string TypeName;
    /// <summary>The attributes read from the dictionary when the type's node was expanded.</summary>
    public ArrayList Attributes;
    /// <summary>The ticked attributes; empty means all.</summary>
    public ArrayList SelectedAttributes;

    /// <summary>The type name without owner and quotes, the base of the wrapper class name.</summary>
    public string BriefName
    {
      get { return OracleUtils.UnQuote(TypeName); }
    }

    /// <summary>The attributes the wrapper class gets; empty means all of them.</summary>
    public ArrayList AttributeList
    {
      get { return SelectedAttributes ?? new ArrayList(); }
    }

    public override string ToString()
    {
      return string.IsNullOrEmpty(Owner) ? TypeName : Owner + "." + TypeName;
    }
  }
}
