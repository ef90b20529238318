#pragma warning disable 1591  // Missing XML comment for publicly visible type or member
#pragma warning disable 1592  // Badly formed XML in included comments file

using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A canonical or built-in function call as the translators inspect it: namespace (Name2), name,
  /// arguments, and the flags set from the function's metadata.
  /// </summary>
  internal interface FunctionCall : INamed, TypedExpression
  {
    string Name2 { get; }
    List<ExpressionNode> Arguments { get; }
    void SetIsRequired(bool value);
    void SetIsUnicode(bool value);
    void SetIsStoreGenerated(bool value);
    string GetQualifiedName();
  }
  /// <summary>
  /// A stored function call as the rewriters fill it: name, alias, schema and arguments.
  /// </summary>
  internal interface IMetadataWriter : INamed, TypedExpression
  {
    List<ExpressionNode> Arguments { get; }
    void SetSchema(string value);
    void SetAlias(string value);
    void SetResultSetParameterName(string value);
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
