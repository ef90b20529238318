namespace Devart.Common.Entity
{
  /// <summary>The operator and separator texts the catalog query builders write between SQL terms.</summary>
  internal class SqlSyntax
  {
    public static readonly SqlSyntax Instance = new SqlSyntax();

    public string EqualOperator { get { return " = "; } }
    public string NotEqualOperator { get { return " <> "; } }
    public string PlusOperator { get { return " + "; } }
    public string MinusOperator { get { return " - "; } }
    public string ListSeparator { get { return ", "; } }
  }
}
