using Devart.Common.Entity.Design;

namespace Devart.Data.Oracle.Entity.Design
{
  /// <summary>Oracle's current schema, as the session reports it.</summary>
  internal class OracleSchemaProvider : SchemaProvider
  {
    private readonly OracleStorage storage;

    public OracleSchemaProvider(OracleStorage storage)
    {
      this.storage = storage;
    }

    public override string GetCurrentSchema()
    {
      return storage.ServerType == OracleServerType.Oracle8I ? "USER" : "SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')";
    }
  }
}
