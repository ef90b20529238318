/*
 * A statement built from an expression and its parameter list that also carries a schema name,
 * which stays null until SetSchemaName is called.
 */
namespace Devart.Common.Entity
{
  using System.Collections.Generic;

  internal class EntityDescriptor : DbStatement
  {
    private string schemaName;

    public EntityDescriptor(DbExpression2 expression, List<DbParameter2> parameters)
      : base(expression, parameters)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetSchemaName()
    {
      return this.schemaName;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetSchemaName(string value)
    {
      this.schemaName = value;
    }
  }
}
