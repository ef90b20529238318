/*
 * Wraps a provider command built for an Entity Framework command tree and runs it against Oracle.
 * Each execute path binds input values through OracleParameterMapper and temporarily renames long
 * or deferred parameters. It then runs the base command, restores the names and copies output
 * values back. CreateReader may answer schema queries through MetadataCommandRewriter instead of
 * the database, and it turns a stored procedure's return value into a one-row result. The
 * CommandContext passed in serves parameter binding, metadata queries and CreateExecutionContext.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleEntityCommand: EntityDbCommand, ICloneable
  {
    private CommandContext entityContext;

    public OracleEntityCommand(DbCommandBase command, CommandTreeBase commandTree, List<TypedExpression> parameterTypes, CommandContext entityContext, Devart.Common.Entity.DmlCommandWriter context)
      : base(command, commandTree, parameterTypes)
    {
      this.SetEntityContext(entityContext);
      this.SetContext(context);
    }

    protected override CommandReader CreateReader(System.Data.CommandBehavior behavior)
    {
      DbDataReader result = null;
      // When advanced metadata is on and the command text holds schema markers, the marker count
      // is passed to the rewriter, and its reader replaces the database call. With zero markers
      // the command runs normally.
      if (MetadataCommandRewriter.UseAdvancedMetadata())
      {
        int id = SchemaMarkers.CountMarkers(this.CommandText);
        if (id > 0)
        {
          MetadataCommandRewriter rewriter = new MetadataCommandRewriter(this, this.EntityContext());
          result = rewriter.ExecuteMetadataQuery(id);
        }
      }
      // Input values are bound even when the metadata rewriter has already produced a reader.
      if (this.GetCommand().Parameters.Count > 0)
        this.BindInputParameters();
      if (result == null)
      {
        result = this.GetCommand().ExecuteReader(CommandBehavior.Default);
        // For a stored procedure that returns a value, the reader from the call is closed and
        // replaced by a single-row table holding the ReturnValue parameter's value.
        if (this.HasReturnValue())
        {
          result.Close();
          result = this.CreateReturnValueReader();
        }
      }
      // The final wrapper depends on the global HandleNullStringsAsEmptyStrings setting; both
      // wrappers receive the parameter types given at construction.
      if (OracleEntityProviderServices.HandleNullStringsAsEmptyStrings)
        return new NullAsEmptyReader(result, this.GetParameterTypes());
      return new OracleTypedDataReader(result, this.GetParameterTypes());
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      // Names are shortened only for the duration of the base call and restored right after it.
      // Output values are bound last, once the original names are back.
      Dictionary<string, string> schemaNameTranslate = this.ShortenParameterNames();
      DbDataReader result = base.ExecuteDbDataReader(behavior);
      this.RestoreParameterNames(schemaNameTranslate);
      this.BindOutputParameters();
      return result;
    }

    public OracleTypedDataReader ExecuteEntityReader()
    {
      return (OracleTypedDataReader) this.ExecuteDbDataReader(CommandBehavior.Default);
    }

    private bool HasReturnValue()
    {
      // Parameters are scanned in order and the first decisive one wins. A Cursor parameter met
      // before any ReturnValue parameter yields false, while a ReturnValue parameter met first
      // yields true. Commands that are not stored procedures yield false.
      if (this.CommandType == CommandType.StoredProcedure)
      {
        foreach (OracleParameter oracleParameter in this.GetCommand().Parameters)
        {
          if (oracleParameter.OracleDbType == OracleDbType.Cursor)
            return false;
          if (oracleParameter.Direction == ParameterDirection.ReturnValue)
            return true;
        }
      }
      return false;
    }

    private DbDataReader CreateReturnValueReader()
    {
      OracleParameter oracleParameter = null;
      foreach (OracleParameter oracleParameter1 in this.GetCommand().Parameters)
      {
        if (oracleParameter1.Direction == ParameterDirection.ReturnValue)
        {
          oracleParameter = oracleParameter1;
          break;
        }
      }
      if (oracleParameter == null)
        throw new InvalidOperationException("ReturnValue not found.");
      // The single column's type comes from the parameter's OracleDbType, and the one row holds
      // the parameter value read after execution.
      System.Data.DataTable table = new System.Data.DataTable();
      table.Columns.Add().DataType = OracleUtils.OracleDbTypeToType(oracleParameter.OracleDbType);
      System.Data.DataRow row = table.Rows.Add();
      row.BeginEdit();
      row[0] = oracleParameter.Value;
      row.EndEdit();
      return new System.Data.DataTableReader(table);
    }

    public override object ExecuteScalar()
    {
      if (this.GetCommand().Parameters.Count > 0)
        this.BindInputParameters();
      Dictionary<string, string> schemaNameTranslate = this.ShortenParameterNames();
      object result = base.ExecuteScalar();
      this.RestoreParameterNames(schemaNameTranslate);
      this.BindOutputParameters();
      return result;
    }

    public override int ExecuteNonQuery()
    {
      if (this.GetCommand().Parameters.Count > 0)
        this.BindInputParameters();
      Dictionary<string, string> schemaNameTranslate = this.ShortenParameterNames();
      int result = base.ExecuteNonQuery();
      this.RestoreParameterNames(schemaNameTranslate);
      this.BindOutputParameters();
      return result;
    }

    private Dictionary<string, string> ShortenParameterNames()
    {
      Dictionary<string, string> dictionary1 = null;
      foreach (DbParameter dbParameter in this.Parameters)
      {
        OracleDbParameter oracleParameter = dbParameter as OracleDbParameter;
        // A name is rewritten when it exceeds 30 characters or the parameter is deferred. Deferred
        // names are wrapped in double quotes; others are cut to their first 30 characters, so a
        // 34-character name keeps characters 0 to 29. The map goes from new name to old name and
        // stays null when nothing is renamed.
        if (dbParameter.ParameterName.Length > 30 || oracleParameter != null && oracleParameter.GetIsDeferred())
        {
          string str;
          if (oracleParameter != null && oracleParameter.GetIsDeferred())
          {
            str = "\"" + dbParameter.ParameterName + "\"";
          }
          else
          {
            str = dbParameter.ParameterName.Substring(0, 30);
          }
          if (dictionary1 == null)
            dictionary1 = new Dictionary<string, string>();
          dictionary1.Add(str, dbParameter.ParameterName);
          dbParameter.ParameterName = str;
        }
      }
      return dictionary1;
    }

    private void RestoreParameterNames(Dictionary<string, string> names)
    {
      if (names == null || names.Count <= 0)
        return;
      // Each parameter is looked up by its shortened name and given back its original name; the
      // map is cleared afterwards.
      foreach (string index in names.Keys)
      {
        string str = names[index];
        this.Parameters[index].ParameterName = str;
      }
      names.Clear();
    }

    private void BindInputParameters()
    {
      if (this.GetCommand().Parameters.Count <= 0)
        return;
      OracleParameterMapper.Instance.BindInputParameters(this.GetCommand().Parameters.Cast<DbParameter>(), this.EntityContext());
    }

    private void BindOutputParameters()
    {
      if (this.GetCommand().Parameters.Count <= 0)
        return;
      OracleParameterMapper.Instance.BindOutputParameters(this.GetCommand().Parameters.Cast<DbParameter>(), this.EntityContext());
    }

    public override object Clone()
    {
      // The inner command must implement ICloneable, otherwise InvalidOperationException is
      // thrown. For an OracleCommand, the clone takes the global CachedCommands setting, and its
      // parameters are replaced by clones of this command's Parameters. The tree, parameter types
      // and both contexts are passed to the new wrapper unchanged.
      ICloneable cloneable = this.GetCommand() as ICloneable;
      if (cloneable == null)
        throw new InvalidOperationException("Clonable command waiting.");
      DbCommandBase command = (DbCommandBase) cloneable.Clone();
      if (command is OracleCommand)
      {
        OracleCommand oracleCommand = (OracleCommand) command;
        oracleCommand.Cached = OracleEntityProviderServices.CachedCommands;
        oracleCommand.Parameters.Clear();
        foreach (OracleDbParameter parameter in this.Parameters)
          oracleCommand.Parameters.Add(parameter.Clone());
      }
      return new OracleEntityCommand(command, this.GetCommandTree(), this.GetParameterTypes(), this.EntityContext(), this.GetContext());
    }

    object ICloneable.Clone()
    {
      return this.Clone();
    }

    protected override DbParameter CreateDbParameter()
    {
      return new OracleDbParameter();
    }

    protected override ConnectionCommandRouter CreateCommandProvider()
    {
      return OracleCommandRouter.Instance;
    }

    public override ProviderManifestBase CreateExecutionContext()
    {
      // The execution context is the same CommandContext used for parameter binding and metadata
      // queries.
      return this.EntityContext();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal CommandContext EntityContext()
    {
      return this.entityContext;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetEntityContext(CommandContext context)
    {
      this.entityContext = context;
    }
  }
}
