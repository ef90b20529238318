using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// ActionDefinition subtype that carries one SQL text, null until SetSqlText is called.
  /// </summary>
  internal class OracleNamedText : ActionDefinition
  {
    string sqlText;

    public OracleNamedText()
    {
    }

    public string GetSqlText()
    {
      return sqlText;
    }

    public void SetSqlText(string value)
    {
      sqlText = value;
    }
  }
}
