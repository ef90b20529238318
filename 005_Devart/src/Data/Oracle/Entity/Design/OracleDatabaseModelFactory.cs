/*
 * Builds Entity Framework Core scaffolding metadata for an Oracle database by giving the
 * query-driven base factory the SQL to run and the code that maps each result row onto table,
 * column and index models. SetupQueries must run first, because it fills the four fields that
 * every later query builder and GetSchemaProvider read. Table, view, column and key queries come
 * from the Oracle query helper, with filter text added through callbacks. The foreign key and
 * index queries are written inline against the SYS.ALL_* dictionary views. Row readers take values
 * by fixed column position, so they must stay in step with those queries.
 */
namespace Devart.Data.Oracle.Entity.Design
{
  using System;
  using System.Data.Common;
  using System.Linq;
  using System.Text;
  using Devart.Common;
  using Devart.Common.Entity;
  using Devart.Common.Entity.Design;
  using Devart.Data.Oracle;
  using Microsoft.EntityFrameworkCore.Metadata;
  using Microsoft.EntityFrameworkCore.Scaffolding;
  using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
  using Microsoft.Extensions.Logging;

  internal class OracleDatabaseModelFactory : QueryDatabaseModelFactory
  {
    /// <summary>
    /// Set in SetupQueries and passed to the schema provider, schema info and query helper, so all
    /// three work from the same identifier.
    /// </summary>
    private OracleStorage _identifier;
    private OracleSchemaProvider _schemaProvider;
    private ConnectionSchemaInfo _schemaInfo;
    private OracleSchemaQueries _queries;

    public OracleDatabaseModelFactory(ILoggerFactory loggerFactory)
      : base(loggerFactory)
    {
    }

    /// <summary>
    /// Must be called before the query builders, since they dereference _queries, _schemaInfo and
    /// _schemaProvider, which stay null until then. The cast throws InvalidCastException for any
    /// connection that is not an OracleConnection.
    /// </summary>
    protected override void SetupQueries(DbConnection connection)
    {
      OracleConnection oracleConnection = (OracleConnection)connection;

      _identifier = ProviderCatalog.Instance.GetIdentifier(connection);

      _schemaProvider = new OracleSchemaProvider(_identifier);

      _schemaInfo = ConnectionSchemaInfo.Create(oracleConnection, _identifier);
      _queries = new OracleSchemaQueries(oracleConnection, _identifier);
    }

    protected override string GetTableFilter(DbConnection connection, TableSelectionSet tableSelectionSet)
    {
      // The callback adds conditions using the column expressions the helper supplies as schemaKey
      // and tableKey. Example: Schemas {"HR"} and Tables {"O'B"} yield " AND schemaKey IN ('HR')
      // AND tableKey IN ('O''B')"; each quote is doubled so a name cannot end its literal early.
      return _queries.GetTablesQuery(_schemaInfo, (sb, schemaKey, tableKey) =>
      {
        // With no selection at all, the query is limited to the current schema and the EF
        // migrations history table is left out.
        if (tableSelectionSet == null || !tableSelectionSet.Schemas.Any() && !tableSelectionSet.Tables.Any())
        {
          sb.Append(" AND " + schemaKey + " = " + _schemaProvider.GetCurrentSchema() + " AND " + tableKey + " <> '__EFMigrationsHistory'");
        }
        if (tableSelectionSet != null && tableSelectionSet.Schemas.Any())
        {
          sb.Append(" AND " + schemaKey + " IN (" + string.Join(",", tableSelectionSet.Schemas.Select(s => "'" + s.Text?.Replace("'", "''") + "'")) + ")");
        }
        else
        {
          // Without a schema list, results stay limited to the schema that the schema provider
          // reports as current.
          sb.Append(" AND " + schemaKey + " = " + _schemaProvider.GetCurrentSchema());
        }
        if (tableSelectionSet != null && tableSelectionSet.Tables.Any())
        {
          sb.Append(" AND " + tableKey + " IN (" + string.Join(",", tableSelectionSet.Tables.Select(s => "'" + s.Text?.Replace("'", "''") + "'")) + ")");
        }
      });
    }

    /// <summary>
    /// Position 2 holds the owning schema and may be null, in which case the schema name is left
    /// unset. Position 3 holds the table name.
    /// </summary>
    protected override void SetTableFields(TableModel model, DbDataReader reader)
    {
      if (!reader.IsDBNull(2))
      {
        TableExtensions.SetSchemaName(model, reader.GetString(2));
      }

      model.Name = reader.GetString(3);
    }

    protected override string GetTableNamesQuery(DbConnection connection, TableSelectionSet tableSelectionSet)
    {
      // Uses the same filter rules as GetTableFilter, applied to the helper's views query instead.
      return _queries.GetViewsQuery(_schemaInfo, (sb, schemaKey, tableKey) =>
      {
        if (tableSelectionSet == null || !tableSelectionSet.Schemas.Any() && !tableSelectionSet.Tables.Any())
        {
          sb.Append(" AND " + schemaKey + " = " + _schemaProvider.GetCurrentSchema() + " AND " + tableKey + " <> '__EFMigrationsHistory'");
        }
        if (tableSelectionSet != null && tableSelectionSet.Schemas.Any())
        {
          sb.Append(" AND " + schemaKey + " IN (" + string.Join(",", tableSelectionSet.Schemas.Select(s => "'" + s.Text?.Replace("'", "''") + "'")) + ")");
        }
        else
        {
          sb.Append(" AND " + schemaKey + " = " + _schemaProvider.GetCurrentSchema());
        }

        if (tableSelectionSet != null && tableSelectionSet.Tables.Any())
        {
          sb.Append(" AND " + tableKey + " IN (" + string.Join(",", tableSelectionSet.Tables.Select(s => "'" + s.Text?.Replace("'", "''") + "'")) + ")");
        }
      });
    }

    protected override string GetColumnsSql(DbConnection connection, SchemaProvider schemaProvider)
    {
      // This filter comes from the schemaProvider argument passed in by the base class, not from
      // the _schemaProvider field.
      return _queries.GetColumnsQuery(_schemaInfo, (sb, schemaKey, tableKey) =>
      {
        sb.Append(" AND ");
        sb.Append(schemaProvider.GetTableCondition(schemaKey, tableKey));
      });
    }

    protected override string GetKeyColumnsSql(DbConnection connection, SchemaProvider schemaProvider)
    {
      return _queries.GetDataTypeCaseQuery(_schemaInfo, null, (sb, schemaKey, tableKey) =>
      {
        sb.Append(" AND ");
        sb.Append(schemaProvider.GetTableCondition(schemaKey, tableKey));
      });
    }

    /// <summary>
    /// Produces "OWNER.TABLE", the same qualified form the foreign-key query builds in its second
    /// and fourth columns, so the names can be matched.
    /// </summary>
    protected override string GetForeignKeyTableName(DbDataReader reader)
    {
      return reader.GetString(2) + "." + reader.GetString(3);
    }

    /// <summary>
    /// Positions read: 4 name, 5 nullable flag, 6 type, 7 length, 8 precision, 10 scale, 11
    /// identity flag, 13 key flag, 14 ordinal.
    /// </summary>
    protected override void SetColumnBaseFields(ColumnModel model, DbDataReader reader, bool designTime)
    {
      OracleDataReader oracleDataReader = (OracleDataReader)reader;
      model.Name = oracleDataReader.GetString(4);
      if (!designTime)
      {
        ColumnExtensions.SetOrdinal(model, oracleDataReader.GetInt32(14));
      }
      ColumnExtensions.SetDataType(model, FixDataType(oracleDataReader.GetString(6)));
      int primaryKeyOrdinal = 0;
      if (!oracleDataReader.IsDBNull(13) && oracleDataReader.GetInt32(13) == 1)
      {
        // The next key ordinal is the count of this table's columns that already have a positive
        // ordinal, plus one. For example, with two key columns already present, this column gets
        // 3.
        primaryKeyOrdinal = model.Table.Columns.Count(c => c.PrimaryKeyOrdinal is int i && i > 0) + 1;
      }

      if (primaryKeyOrdinal != 0)
      {
        ColumnExtensions.SetPrimaryKeyOrdinal(model, primaryKeyOrdinal);
        // Key columns are always non-nullable, whatever position 5 says. The identity flag is read
        // only for key columns.
        model.IsNullable = false;
        if (!oracleDataReader.IsDBNull(11))
        {
          int identity = oracleDataReader.GetInt32(11);
          model.ValueGenerated = identity == 1 ? ValueGenerated.OnAdd : ValueGenerated.Never;
        }
      }
      else if (!oracleDataReader.IsDBNull(5))
      {
        int nullable = oracleDataReader.GetInt32(5);
        model.IsNullable = nullable == 1;
      }

      string dataType = ColumnExtensions.GetDataType(model);
      // These comparisons use lowercase names, which is why FixDataType lowercases the type first.
      // Only these types receive a maximum length.
      if (dataType == "varchar2" || dataType == "nvarchar2" || dataType == "char" || dataType == "nchar" || dataType == "raw")
      {
        if (!oracleDataReader.IsDBNull(7))
        {
          ColumnExtensions.SetMaxLength(model, oracleDataReader.GetInt32(7));
        }
      }

      dataType = ColumnExtensions.GetDataType(model);
      // Only decimal columns get precision and scale. Position 9 is never read.
      if (dataType == "decimal")
      {
        if (!oracleDataReader.IsDBNull(8))
        {
          ColumnExtensions.SetPrecision(model, oracleDataReader.GetInt32(8));
        }

        if (!oracleDataReader.IsDBNull(10))
        {
          ColumnExtensions.SetScale(model, oracleDataReader.GetInt32(10));
        }
      }
    }
    private string FixDataType(string dataType)
    {
      // The invariant culture keeps the lowercasing, and the comparisons above, independent of the
      // current culture.
      return dataType.ToLowerInvariant();
    }

    protected override string GetForeignKeysSql(DbConnection connection, SchemaProvider schemaProvider)
    {
      // Returns one row per referencing and referenced column pair, matched on POSITION. Ordering
      // by qualified table, constraint name and position keeps each key's columns together and in
      // order.
      return "SELECT FKCON.CONSTRAINT_NAME,\r\n" +
        "         FKCOLS.OWNER || '.' || FKCOLS.TABLE_NAME,\r\n" +
        "         FKCOLS.COLUMN_NAME,\r\n" +
        "         RCOLS.OWNER || '.' || RCOLS.TABLE_NAME,\r\n" +
        "         RCOLS.COLUMN_NAME,\r\n" +
        "         FKCOLS.POSITION,\r\n" +
        "         FKCON.DELETE_RULE\r\n" +
        "    FROM SYS.ALL_CONSTRAINTS FKCON\r\n" +
        "         JOIN SYS.ALL_CONS_COLUMNS FKCOLS ON (FKCOLS.OWNER = FKCON.OWNER AND\r\n" +
        "                                              FKCOLS.CONSTRAINT_NAME = FKCON.CONSTRAINT_NAME)\r\n" +
        "         JOIN SYS.ALL_CONS_COLUMNS RCOLS ON (RCOLS.OWNER = FKCON.R_OWNER AND\r\n" +
        "                                             RCOLS.CONSTRAINT_NAME = FKCON.R_CONSTRAINT_NAME AND\r\n" +
        "                                             RCOLS.POSITION = FKCOLS.POSITION)\r\n" +
        "   WHERE FKCON.CONSTRAINT_TYPE = 'R'\r\n" +
        "     AND " + schemaProvider.GetTableCondition("FKCON.OWNER", "FKCON.TABLE_NAME") +
        "\r\nORDER BY 2, 1, 6";
    }

    protected override string GetIndexesSql(DbConnection connection, SchemaProvider schemaProvider)
    {
      // Only NORMAL and BITMAP indexes are included. Rows are ordered by qualified table, index
      // name and column position.
      return "SELECT i.INDEX_NAME,\r\n" +
        "         i.TABLE_OWNER || '.' || i.TABLE_NAME,\r\n" +
        "         c.COLUMN_NAME,\r\n" +
        "         c.COLUMN_POSITION,\r\n" +
        "         i.UNIQUENESS\r\n" +
        "    FROM SYS.ALL_INDEXES i\r\n" +
        "         INNER JOIN SYS.ALL_IND_COLUMNS c ON (i.TABLE_OWNER = c.TABLE_OWNER AND\r\n" +
        "                                              i.INDEX_NAME = c.INDEX_NAME)\r\n" +
        "   WHERE (i.INDEX_TYPE = 'NORMAL' OR i.INDEX_TYPE = 'BITMAP') AND " + schemaProvider.GetTableCondition("i.TABLE_OWNER", "i.TABLE_NAME") +
        "\r\nORDER BY 2, 1, 4";
    }

    protected override bool IsUnique(object dataReaderIndexUniqueValue)
    {
      // Any value other than the string "UNIQUE", including null or a non-string, counts as not
      // unique.
      return (dataReaderIndexUniqueValue as string) == "UNIQUE";
    }

    protected override bool SetIndexAdditionalFields(IndexModel model, TableModel table, string indexName, int typeCode, DbDataReader reader)
    {
      return base.AddIndexColumn(model, table, indexName, typeCode, reader);
    }

    protected override DbConnection CreateConnection()
    {
      // The connection is created without arguments, so the base class must configure and open it.
      return new OracleConnection();
    }
    protected override SchemaProvider GetSchemaProvider()
    {
      // Returns the provider built in SetupQueries, which is null if that method has not yet run.
      return _schemaProvider;
    }
  }
}
