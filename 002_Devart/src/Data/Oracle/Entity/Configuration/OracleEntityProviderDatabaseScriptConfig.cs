/*
 * Groups the Oracle script settings for schemas, tables, columns, primary and foreign keys and
 * indexes under one object.
 */
using System;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderDatabaseScriptConfig : DbEntityProviderConfig
  {
    /// <summary>
    /// Creates each sub-configuration once. Because the setters are private, outside code can
    /// change settings only through these objects and cannot replace them.
    /// </summary>
    internal OracleEntityProviderDatabaseScriptConfig()
    {
      this.Schema = new OracleEntityProviderSchemaConfig();
      this.Table = new OracleEntityProviderTableConfig();
      this.Column = new OracleEntityProviderColumnConfig();
      this.PrimaryKey = new OracleEntityProviderPrimaryKeyConfig();
      this.ForeignKey = new OracleEntityProviderForeignKeyConfig();
      this.Index = new OracleEntityProviderIndexConfig();
    }

    public OracleEntityProviderSchemaConfig Schema { get; private set; }
    public OracleEntityProviderTableConfig Table { get; private set; }
    public OracleEntityProviderColumnConfig Column { get; private set; }
    public OracleEntityProviderPrimaryKeyConfig PrimaryKey { get; private set; }
    public OracleEntityProviderForeignKeyConfig ForeignKey { get; private set; }
    public OracleEntityProviderIndexConfig Index { get; private set; }
  }
}
