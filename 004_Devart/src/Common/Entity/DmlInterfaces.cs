#pragma warning disable 1591  // Missing XML comment for publicly visible type or member
#pragma warning disable 1592  // Badly formed XML in included comments file

namespace Devart.Common.Entity
{
  /// <summary>
  /// Each member is declared as an explicit accessor method marked SpecialName, not as a property.
  /// Members that have only a get_ method are read-only through this interface.
  /// </summary>
  internal interface FunctionCall : INamed, TypedExpression
  {
    [System.Runtime.CompilerServices.SpecialName]
    string get_Alias();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Alias(string value);

    /// <summary>
    /// Label has no setter here.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    string get_Label();

    [System.Runtime.CompilerServices.SpecialName]
    bool get_IsEnabled();

    [System.Runtime.CompilerServices.SpecialName]
    void set_IsEnabled(bool value);

    [System.Runtime.CompilerServices.SpecialName]
    bool get_IsVisible();

    [System.Runtime.CompilerServices.SpecialName]
    void set_IsVisible(bool value);

    [System.Runtime.CompilerServices.SpecialName]
    bool get_IsRequired();

    [System.Runtime.CompilerServices.SpecialName]
    void set_IsRequired(bool value);

    [System.Runtime.CompilerServices.SpecialName]
    bool get_IsKey();

    [System.Runtime.CompilerServices.SpecialName]
    void set_IsKey(bool value);
  }

  /// <summary>
  /// Uses the same accessor-method pattern as FunctionCall. Every member here has both a getter and
  /// a setter.
  /// </summary>
  internal interface IMetadataWriter : INamed, TypedExpression
  {
    [System.Runtime.CompilerServices.SpecialName]
    string get_Filter();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Filter(string value);

    [System.Runtime.CompilerServices.SpecialName]
    string get_Expression();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Expression(string value);

    [System.Runtime.CompilerServices.SpecialName]
    bool get_IsUnique();

    [System.Runtime.CompilerServices.SpecialName]
    void set_IsUnique(bool value);

    [System.Runtime.CompilerServices.SpecialName]
    string get_Tablespace();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Tablespace(string value);
  }

  /// <summary>
  /// This interface does not derive from INamed; it declares its own Name accessors.
  /// </summary>
  internal interface IDisplayOptions
  {
    [System.Runtime.CompilerServices.SpecialName]
    string get_Name();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Name(string value);

    [System.Runtime.CompilerServices.SpecialName]
    string get_Title();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Title(string value);

    [System.Runtime.CompilerServices.SpecialName]
    string get_Description();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Description(string value);
  }
}

#pragma warning restore 1591
#pragma warning restore 1592
