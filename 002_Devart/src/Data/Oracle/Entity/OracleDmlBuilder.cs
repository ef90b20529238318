/*
 * Produces Oracle DML command text for the entity provider by filling the CommandOptions hooks:
 * NameQuoting-based quoting, line breaks, reserved words, and factories for parameters, parameter
 * builders and SQL generators. AppendReturningClause wraps already generated DML in an anonymous
 * PL/SQL block that opens an output cursor over the returned columns of the affected row, found by
 * ROWID or by key parameters. OracleTypedParameter, the parameter type created here, carries extra
 * mapping fields and maps DateTimeOffset to TimeStampTZ.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleDmlBuilder : CommandOptions
  {
    public OracleDmlBuilder(OracleServerVersionBase serverVersion)
      : base(serverVersion)
    {
    }

    protected override bool BuildInsertCommand(SelectStatement statement, DbCommand command, SqlGeneratorBase generator, StringBuilder commandText)
    {
      // The VALUES list is a single DEFAULT. statement.Filter, when present, is the expression
      // whose columns are returned.
      commandText.Append(" VALUES");

      commandText.Append(" (DEFAULT) ");
      if (statement.Filter != null)
      {
        AppendReturningClause(commandText, statement, generator, statement.Filter);
      }

      if (!IsNestedCommand)
      {
        foreach (DbParameter parameter in generator.BuilderParameters)
          command.Parameters.Add(parameter);
      }

      // CommandText is read only after the returning block is built, because AppendReturningClause
      // inserts its header at the front of the builder.
      command.CommandText = commandText.ToString();
      return true;
    }

    protected override string QuoteIdentifier(string identifier)
    {
      return NameQuoting.QuoteQualifiedName(identifier);
    }

    /// <summary>
    /// With the quote-identifiers setting on, nested commands get a bare '\n' and top-level ones
    /// Environment.NewLine. With it off, a space keeps the statement on one line.
    /// </summary>
    protected override void AppendLineBreak(StringBuilder commandText)
    {
      if (ComponentRegistry.ContextSettings.GetQuoteIdentifiers())
      {
        if (IsNestedCommand)
          commandText.Append('\n');
        else
          commandText.AppendLine();
      }
      else
        commandText.Append(' ');
    }

    internal override string ToAliasName(string name)
    {
      return NameQuoting.QuoteIdentifier(name);
    }

    protected override bool SupportsBatchUpdates
    {
      get { return true; }
    }

    protected override bool SupportsReturningClause
    {
      get { return true; }
    }

    protected override bool SupportsDefaultValues
    {
      get { return true; }
    }

    protected override List<string> GetReservedWords()
    {
      return new List<string>(new string[] {
        "ORA_ROWSCN",
        "ROWNUM",
        "ROWID",
        "SYSDATE",
        "SYSTIMESTAMP",
        "UID",
        "USER"
        }
      );
    }


    internal override DbParameterBase CreateParameter()
    {
      return new OracleTypedParameter();
    }
    
    protected override ParameterBuilder CreateStatementContext()
    {
      return new OracleParameterBuilder();
    }

    protected override SqlGeneratorBase CreateExpressionBuilder(StringBuilder commandText, SqlContextBase context, bool usesAliases)
    {
      return new OracleSqlGenerator2(commandText, context, usesAliases, GetOptions());
    }

    /// <summary>
    /// Does nothing when returning is null. Otherwise the command target must be an
    /// EntityTableDefinition, and anything else throws InvalidOperationException.
    /// </summary>
    protected override void AppendReturningClause(StringBuilder commandText, SqlContextBase context, SqlGeneratorBase generator, DbExpression2 returning)
    {
      if (returning == null)
        return;

      EntityTableDefinition table = context.Expression.Expression as EntityTableDefinition;
      if (table == null)
        throw new InvalidOperationException(String.Format("DbDmlScanExpression waiting, but '{0}' found.", context.Expression.Expression.GetType().FullName));

      List<PropertyReference> returnedColumns = GetReturnedColumns(returning, table);
      ReturnMode mode = context.Kind;
      List<string> columnNames = returnedColumns.Select(column => GetColumnName(column)).ToList();
      // ROWID mode starts from the shared UseReturningClause flag. When that flag is off, key
      // column names are gathered. A store-generated key under RowIdentity mode still switches to
      // ROWID and ends the scan.
      bool useRowid = OracleEntityProviderConfig.Instance.DmlOptions.UseReturningClause;
      List<string> keyColumns = new List<string>();

      if (!useRowid)
      {
        foreach (ColumnProperty column in table.GetEntityColumns())
        {
          if (IsKeyColumn(column))
          {
            keyColumns.Add(GetColumnName((PropertyReference)column));
            if (IsStoreGenerated(column) && mode == ReturnMode.RowIdentity)
            {
              useRowid = true;
              break;
            }
          }
        }
      }

      // DECLARE appears only when a variable is needed: updatedRowid for ROWID mode, or
      // rowsAffected for RowCount mode without ROWID. BEGIN is always added, and this header goes
      // in front of the existing DML text.
      StringBuilder header = new StringBuilder(50);
      if (useRowid || mode == ReturnMode.RowCount)
      {
        header.Append("DECLARE\n");
        if (useRowid)
          header.Append("  updatedRowid ROWID;\n");
        else if (mode == ReturnMode.RowCount)
          header.Append("  rowsAffected NUMBER;\n");
      }
      header.Append("BEGIN\n");
      commandText.Insert(0, header.ToString());

      if (useRowid)
      {
        // A trailing newline is ensured, so the RETURNING clause starts on its own line.
        if (commandText[commandText.Length - 1] != '\n')
          commandText.Append('\n');
        commandText.Append("RETURNING ROWID INTO updatedRowid;\n");
      }
      else
      {
        // Without ROWID the DML is just terminated. In RowCount mode, SQL%ROWCOUNT is then copied
        // into rowsAffected using the context's assignment token.
        commandText.Append(";\n");
        if (mode == ReturnMode.RowCount)
        {
          commandText.Append("rowsAffected");
          commandText.Append(ComponentRegistry.ContextSettings.GetAssign());
          commandText.Append("SQL%ROWCOUNT;\n");
        }
      }

      string cursorName = "outParameter";
      // The block refers to the cursor by the created parameter's own name, prefixed with a colon
      // as a bind reference.
      OracleTypedParameter cursorParameter = ((OracleParameterBuilder)generator.ParameterBuilder).AddParameter(OracleDbType.Cursor, ParameterDirection.Output, cursorName);
      cursorName = ":" + cursorParameter.ParameterName;

      commandText.Append("OPEN ");
      commandText.Append(cursorName);
      commandText.Append(" FOR SELECT ");
      string delimiter = string.Empty;
      // Columns are joined with the context separator. With the UseColumnAliases workaround on, a
      // column whose QuoteIfNeeded form differs from its quoted form gets that form as an alias.
      foreach (string columnName in columnNames)
      {
        commandText.Append(delimiter);
        string quotedName = NameQuoting.QuoteIdentifier(columnName);
        commandText.Append(quotedName);
        if (ComponentRegistry.Workarounds.UseColumnAliases)
        {
          string aliasName = NameQuoting.QuoteIfNeeded(columnName);
          if (quotedName != aliasName)
          {
            commandText.Append(" AS ");
            commandText.Append(aliasName);
          }
        }
        delimiter = ComponentRegistry.ContextSettings.GetSeparator();
      }

      string tableName = OracleSqlGenerator.GetInstance().GenerateTableName((TableDefinition)table);
      commandText.Append(" FROM ");
      commandText.Append(tableName);
      // ROWID mode reselects the row by updatedRowid. Key mode compares each key column with its
      // existing parameter from ParameterMap, joined by AND, and throws InvalidOperationException
      // when a key has no parameter.
      if (useRowid)
        commandText.Append(" WHERE ROWID = updatedRowid;\n");
      else
      {
        commandText.Append(" WHERE ");
        string separator = string.Empty;
        foreach (string keyColumn in keyColumns)
        {
          commandText.Append(separator);
          string quotedKey = NameQuoting.QuoteIdentifier(keyColumn);
          commandText.Append(quotedKey);
          commandText.Append(ComponentRegistry.ContextSettings.GetEqual());
          DbParameter keyParameter = null;
          if (!generator.ParameterMap.TryGetValue(keyColumn, out keyParameter))
            throw new InvalidOperationException("Key member parameter not found.");
          commandText.Append(":");
          commandText.Append(keyParameter.ParameterName);
          separator = " AND ";
        }
        // In RowCount mode the select also requires rowsAffected = 1, so the cursor yields the row
        // only when the DML touched exactly one row.
        if (mode == ReturnMode.RowCount)
          commandText.Append(" AND rowsAffected = 1");
        commandText.Append(";\n");
      }
      commandText.Append("END;");
    }

    protected override string ToDatabaseType(PrimitiveKind type)
    {
      throw new NotSupportedException();
    }

    internal new OracleServerVersionBase GetOptions()
    {
      return (OracleServerVersionBase)base.GetOptions();
    }
  }

  /// <summary>
  /// The store type (seen as ColumnMapping.DatabaseSpecificType through an int cast), the value
  /// kind and the managed flag are plain fields that callers set and Clone copies.
  /// </summary>
  internal class OracleTypedParameter : OracleParameter, ICloneable, ColumnMapping
  {
    private OracleStoreType owner;
    private PrimitiveKind valueKind;
    private bool managed;

    public OracleTypedParameter()
      : base()
    {
    }
    public OracleTypedParameter(string parameterName, object value)
      : base(parameterName, value)
    {
    }

    /// <summary>
    /// DateTimeOffset is represented as OracleDbType.TimeStampTZ in both directions. Setting it
    /// changes the Oracle type instead of the base DbType, and a TimeStampTZ parameter reports
    /// DateTimeOffset.
    /// </summary>
    public override DbType DbType
    {
      get
      {
        if (OracleDbType == OracleDbType.TimeStampTZ)
          return DbType.DateTimeOffset;
        return base.DbType;
      }
      set
      {
        if (value == DbType.DateTimeOffset)
          OracleDbType = OracleDbType.TimeStampTZ;
        else
          base.DbType = value;
      }
    }

    public override ParameterDirection Direction
    {
      get
      {
        return base.Direction;
      }
      // A change to Input is ignored for a cursor parameter unless its value is a Guid or
      // DateTimeOffset. Assigning the current direction does nothing.
      set
      {
        if (base.Direction != value)
        {
          if (!(Value is Guid) && !(Value is DateTimeOffset) && OracleDbType == OracleDbType.Cursor && value == ParameterDirection.Input)
            return;
          base.Direction = value;
        }
      }
    }

    public override object Value
    {
      get
      {
        return base.Value;
      }
      set
      {
        SetValue(value);
      }
    }

    /// <summary>
    /// A DateTimeOffset clears the base value, sets TimeStampTZ and stores an OracleTimeStamp built
    /// from its DateTime part and its offset as TimeSpan text, so an offset of +02:00 becomes
    /// "02:00:00". Any other value goes to the base unchanged.
    /// </summary>
    private void SetValue(object value)
    {
      if (value is DateTimeOffset)
      {
        base.Value = null;
        OracleDbType = OracleDbType.TimeStampTZ;
        DateTimeOffset val = (DateTimeOffset)value;
        OracleTimeStamp oraTS = new OracleTimeStamp(val.DateTime, ((TimeSpan)val.Offset).ToString());
        OracleValue = oraTS;
      }
      else
        base.Value = value;
    }

    internal OracleStoreType GetOwner()
    {
      return owner;
    }

    internal void SetOwner(OracleStoreType value)
    {
      owner = value;
    }

    internal PrimitiveKind GetValueKind()
    {
      return valueKind;
    }

    internal void SetValueKind(PrimitiveKind value)
    {
      valueKind = value;
    }

    internal bool IsManaged()
    {
      return managed;
    }

    internal void SetManaged(bool value)
    {
      managed = value;
    }

    PrimitiveKind ColumnMapping.PrimitiveTypeKind
    {
      get { return GetValueKind(); }
    }

    int ColumnMapping.DatabaseSpecificType
    {
      get { return (int)GetOwner(); }
      set { SetOwner((OracleStoreType)value); }
    }
    
    /// <summary>
    /// Direction is copied after OracleDbType, so the Direction setter's cursor rule sees the
    /// copied type, and Value passes through SetValue again. For TimeStampTZ the OracleValue is
    /// copied as well, and an exception from that copy is ignored, which keeps the value set
    /// through Value.
    /// </summary>
    public object Clone()
    {
      OracleTypedParameter result = new OracleTypedParameter();
      result.SetOwner(GetOwner());
      result.SetValueKind(GetValueKind());
      result.SetManaged(IsManaged());
      result.ParameterName = ParameterName;
      result.OracleDbType = OracleDbType;
      result.Size = Size;
      result.Direction = Direction;
      result.ArrayLength = ArrayLength;
      result.Value = Value;
      if (OracleDbType == OracleDbType.TimeStampTZ)
        try
        {
          result.OracleValue = OracleValue;
        }
        catch
        {
        }
      result.ObjectTypeName = ObjectTypeName;
      return result;
    }
  }
}
