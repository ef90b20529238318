/*
 * Create hides ColumnInfo's version with new and returns the SetName value; a call through a
 * ColumnInfo reference still reaches the base version.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleScriptObject : ColumnInfo
  {
    private string name;

    public OracleScriptObject()
    {
    }

    public new string Create()
    {
      return name;
    }

    public void SetName(string value)
    {
      name = value;
    }
  }
}
