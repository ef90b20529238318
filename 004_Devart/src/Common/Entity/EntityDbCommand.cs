/*
 * Wraps an Entity Framework command tree in a DbCommand that forwards its standard members to an
 * inner DbCommandBase. Before a reader or scalar is produced, a placeholder StubDbCommand is
 * swapped for a real command built on the connection. When the global command options are enabled,
 * a ConnectionCommandRouter takes part in preparing the command and in releasing the connection.
 * Alongside sit two option holders with fixed defaults, and ParameterBuilder. ParameterBuilder
 * types parameters from entity primitive kinds, gives them unique "pN" names and, when reuse is
 * configured, shares one parameter among matching values of the same DbType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Globalization;
using System.Linq;
using Devart.Data.Oracle.Entity.Configuration;

using PrimitiveTypeKind = System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Disposal is deferred while a DmlCommandWriter context is attached. All connection, parameter,
  /// transaction and text members read and write the current inner command, so they follow it when
  /// CheckPrepare replaces a stub.
  /// </summary>
  internal abstract class EntityDbCommand : DbCommand, ICloneable
  {
    private DbCommandBase FCommand;
    private List<TypedExpression> FProperties;
    private CommandTreeBase FCommandTree;
    private bool FPendingDispose;
    private DmlCommandWriter FContext;
    private ConnectionCommandRouter FCommandProvider;

    protected abstract CommandReader CreateReader(CommandBehavior behavior);

    public abstract object Clone();

    public abstract ProviderManifestBase CreateExecutionContext();

    protected abstract ConnectionCommandRouter CreateCommandProvider();

    private EntityDbCommand()
    {
    }

    /// <summary>
    /// The router is created only if the global command options report Enabled at construction
    /// time; otherwise GetCommandProvider stays null and both preparation paths use the inner
    /// command as it is.
    /// </summary>
    protected EntityDbCommand(DbCommandBase command, CommandTreeBase commandTree, List<TypedExpression> properties)
    {
      SetCommand(command);
      SetCommandTree(commandTree);
      SetParameterTypes(properties);

      if (ProviderSettings.GetInstance().GetCommandOptions().GetEnabled())
          SetCommandProvider(CreateCommandProvider());
    }

    public DbCommandBase GetCommand()
    {
      return FCommand;
    }

    private void SetCommand(DbCommandBase value)
    {
      FCommand = value;
    }

    public List<TypedExpression> GetParameterTypes()
    {
      return FProperties;
    }

    private void SetParameterTypes(List<TypedExpression> value)
    {
      FProperties = value;
    }

    /// <summary>
    /// Uses "as", so a connection of any other DbConnection type comes back as null rather than
    /// throwing.
    /// </summary>
    public DbConnectionBase GetConnection()
    {
      return DbConnection as DbConnectionBase;
    }

    public void SetConnection(DbConnectionBase value)
    {
      DbConnection = value;
    }

    public CommandTreeBase GetCommandTree()
    {
      return FCommandTree;
    }

    private void SetCommandTree(CommandTreeBase value)
    {
      FCommandTree = value;
    }

    /// <summary>
    /// A command without a tree is treated as a query, so the StoredProcedure override in
    /// CheckPrepare applies only to trees whose kind is Function.
    /// </summary>
    public DbCommandTreeKind GetCommandTreeKind()
    {
      if (this.GetCommandTree() == null)
        return DbCommandTreeKind.Query;
      return this.GetCommandTree().Kind;
    }

    public bool HasContext()
    {
      return this.GetContext() != null;
    }

    public bool GetPendingDispose()
    {
      return FPendingDispose;
    }

    public void SetPendingDispose(bool value)
    {
      FPendingDispose = value;
    }

    public DmlCommandWriter GetContext()
    {
      return FContext;
    }

    public void SetContext(DmlCommandWriter value)
    {
      FContext = value;
    }

    protected ConnectionCommandRouter GetCommandProvider()
    {
      return FCommandProvider;
    }

    private void SetCommandProvider(ConnectionCommandRouter value)
    {
      FCommandProvider = value;
    }

    /// <summary>
    /// Used only by ExecuteNonQuery. A stub is handed to the router to prepare only when a router
    /// exists; in every other case the inner command runs unchanged, and the inner command is not
    /// replaced here.
    /// </summary>
    private DbCommandBase GetPreparingCommand()
    {
      if (GetCommandProvider() == null)
          return this.GetCommand();

      if (this.GetCommand() is StubDbCommand)
          return GetCommandProvider().PrepareCommand(this);

      return this.GetCommand();
    }

    /// <summary>
    /// The connection is read from the current inner command before any swap, and the router (if
    /// any) releases it first. A stub is then rebuilt as a real command from
    /// connection.CreateCommand(), copying text, timeout, command type and the same parameter
    /// objects. That new command becomes the inner command for all later calls; a non-stub command
    /// is left as it is.
    /// </summary>
    private void CheckPrepare()
    {
      DbConnectionBase connection = (DbConnectionBase)this.GetCommand().Connection;
      if (GetCommandProvider() != null)
        GetCommandProvider().ReleaseConnection(connection);

      if (this.GetCommand() is StubDbCommand)
      {
        StubDbCommand stubCommand = (StubDbCommand)this.GetCommand();
        DbCommandBase command = (DbCommandBase)connection.CreateCommand();
        command.CommandText = stubCommand.CommandText;
        command.CommandTimeout = stubCommand.CommandTimeout;
        // Function trees always execute as stored procedures, whatever command type the stub
        // carried.
        if (this.GetCommandTreeKind() == DbCommandTreeKind.Function)
          command.CommandType = System.Data.CommandType.StoredProcedure;
        else
          command.CommandType = stubCommand.CommandType;
        foreach (DbParameter parameter in stubCommand.GetParameters())
          command.Parameters.Add(parameter);
        
        this.SetCommand(command);
      }
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      // The swap must happen before CreateReader, which presumably reads the inner command through
      // GetCommand.
      CheckPrepare();
      return CreateReader(behavior);
    }

    public override object ExecuteScalar()
    {
      CheckPrepare();
      return this.GetCommand().ExecuteScalar();
    }

    public override int ExecuteNonQuery()
    {
      return GetPreparingCommand().ExecuteNonQuery();
    }

    public override void Cancel()
    {
      this.GetCommand().Cancel();
    }

    public override void Prepare()
    {
      this.GetCommand().Prepare();
    }

    /// <summary>
    /// Each of the following overrides delegates to the current inner command, so it throws once
    /// Dispose has cleared that command.
    /// </summary>
    protected override DbConnection DbConnection
    {
      get
      {
        return GetWrappedCommand().Connection;
      }
      set
      {
        GetWrappedCommand().Connection = value;
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return GetWrappedCommand().Parameters;
      }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        return GetWrappedCommand().Transaction;
      }
      set
      {
        GetWrappedCommand().Transaction = value;
      }
    }

    public override bool DesignTimeVisible
    {
      get
      {
        return GetWrappedCommand().DesignTimeVisible;
      }
      set
      {
        GetWrappedCommand().DesignTimeVisible = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get
      {
        return GetWrappedCommand().UpdatedRowSource;
      }
      set
      {
        GetWrappedCommand().UpdatedRowSource = value;
      }
    }

    public override string CommandText
    {
      get
      {
        return GetWrappedCommand().CommandText;
      }
      set
      {
        GetWrappedCommand().CommandText = value;
      }
    }

    public override int CommandTimeout
    {
      get
      {
        return GetWrappedCommand().CommandTimeout;
      }
      set
      {
        GetWrappedCommand().CommandTimeout = value;
      }
    }

    public override System.Data.CommandType CommandType
    {
      get
      {
        return GetWrappedCommand().CommandType;
      }
      set
      {
        GetWrappedCommand().CommandType = value;
      }
    }

    private DbCommand GetWrappedCommand()
    {
      return this.GetCommand();
    }

    /// <summary>
    /// With a context attached, only the pending flag is set and nothing is released. Otherwise the
    /// base, then the inner command, are disposed and every reference is cleared. A second call
    /// finds the command null and does nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.HasContext())
        {
          this.SetPendingDispose(true);
        }
        else if (this.GetCommand() != null)
        {
          base.Dispose(disposing);
          this.GetCommand().Dispose();
          this.SetCommand(null);
          this.SetParameterTypes(null);
          this.SetCommandTree(null);
          this.SetCommandProvider(null);
          this.SetContext(null);
        }
      }
    }
  }

  internal class InsertOptions : FlaggedBase
  {
    private CommandOptions FCommandOptions;
    private InsertNullBehaviour FInsertNullBehaviour;
    private bool FReturnIdentity;
    private bool FSkipEmpty;

    /// <summary>
    /// Defaults are a fresh CommandOptions, no identity returned, SkipEmpty on, and nulls inserted
    /// as nulls.
    /// </summary>
    public InsertOptions()
    {
      SetCommandOptions(new CommandOptions());
      SetReturnIdentity(false);
      SetSkipEmpty(true);
      SetInsertNullBehaviour(InsertNullBehaviour.InsertNull);
    }

    public CommandOptions GetCommandOptions()
    {
      return FCommandOptions;
    }

    private void SetCommandOptions(CommandOptions value)
    {
      FCommandOptions = value;
    }

    public InsertNullBehaviour GetInsertNullBehaviour()
    {
      return FInsertNullBehaviour;
    }

    public void SetInsertNullBehaviour(InsertNullBehaviour value)
    {
      FInsertNullBehaviour = value;
    }

    public bool GetReturnIdentity()
    {
      return FReturnIdentity;
    }

    public void SetReturnIdentity(bool value)
    {
      FReturnIdentity = value;
    }

    public bool GetSkipEmpty()
    {
      return FSkipEmpty;
    }

    public void SetSkipEmpty(bool value)
    {
      FSkipEmpty = value;
    }
  }

  internal class CommandOptions
  {
    private bool FEnabled;
    private int FTimeout;
    private bool FBatching;
    private bool FValidate;
    private bool FRetryOnFailure;

    /// <summary>
    /// Defaults are disabled, a timeout of 30, no batching, no validation, and retry on failure.
    /// </summary>
    public CommandOptions()
    {
      this.SetEnabled(false);
      this.SetTimeout(30);
      this.SetBatching(false);
      this.SetValidate(false);
      this.SetRetryOnFailure(true);
    }

    public bool GetEnabled()
    {
      return FEnabled;
    }

    public void SetEnabled(bool value)
    {
      FEnabled = value;
    }

    public int GetTimeout()
    {
      return FTimeout;
    }

    public void SetTimeout(int value)
    {
      FTimeout = value;
    }

    public bool GetBatching()
    {
      return FBatching;
    }

    public void SetBatching(bool value)
    {
      FBatching = value;
    }

    public bool GetValidate()
    {
      return FValidate;
    }

    public void SetValidate(bool value)
    {
      FValidate = value;
    }

    public bool GetRetryOnFailure()
    {
      return FRetryOnFailure;
    }

    public void SetRetryOnFailure(bool value)
    {
      FRetryOnFailure = value;
    }
  }

  /// <summary>
  /// Every registered parameter is kept in FParameters, which GenerateParameterName checks for name
  /// clashes. With reuse on, registered parameters are also grouped by DbType so that a later equal
  /// parameter can be swapped for an earlier one.
  /// </summary>
  internal abstract class ParameterBuilder
  {
    /// <summary>
    /// Next candidate suffix for generated names. It only grows, so names already skipped or
    /// consumed are never handed out again.
    /// </summary>
    protected int parameterIndex;

    private List<DbParameterBase> FParameters;
    private Dictionary<DbType, List<DbParameterBase>> FGenericParameters;

    internal const string SridSuffix = "_srid";
    internal const int NullSpatialValueCode = 8001;
    internal const int NullBinaryValueCode = 8002;

    protected abstract DbParameterBase FindMatchingParameter(List<DbParameterBase> parameters, DbParameterBase parameter);
    protected abstract DbParameterBase CreateParameter();
    public abstract void BindInputParameters(IEnumerable<DbParameter> parameters, ProviderManifestBase manifest);
    public abstract void BindOutputParameters(IEnumerable<DbParameter> parameters, ProviderManifestBase manifest);

    /// <summary>
    /// The per-DbType dictionary exists only if ReuseParameters was on when the builder was
    /// created. The lookup code indexes it without a null check and relies on the same setting
    /// being checked first.
    /// </summary>
    public ParameterBuilder()
    {
      SetParameters(new List<DbParameterBase>());
      if (ProviderSettings.DmlOptions().ReuseParameters())
        GenericParameters = new Dictionary<DbType, List<DbParameterBase>>();
    }

    public List<DbParameterBase> GetParameters()
    {
      return FParameters;
    }

    private void SetParameters(List<DbParameterBase> value)
    {
      FParameters = value;
    }

    public virtual string GetParameterPrefix()
    {
      return ":";
    }

    private Dictionary<DbType, List<DbParameterBase>> GenericParameters
    {
      get
      {
        return FGenericParameters;
      }
      
      set
      {
        FGenericParameters = value;
      }
    }

    /// <summary>
    /// Registration goes into the DbType bucket, when reuse is on, and always into the flat list
    /// that name generation consults.
    /// </summary>
    private void EntityParameterCollectionAdd(DbParameterBase parameter)
    {
      if (ProviderSettings.DmlOptions().ReuseParameters())
      {
        List<DbParameterBase> parameterCollection;
        if (!GenericParameters.TryGetValue(parameter.DbType, out parameterCollection))
        {
          parameterCollection = new List<DbParameterBase>();
          GenericParameters.Add(parameter.DbType, parameterCollection);
        }

        parameterCollection.Add(parameter);
      }

      GetParameters().Add(parameter);
    }

    /// <summary>
    /// Only candidates with exactly the same DbType are offered to FindMatchingParameter. A type
    /// with no bucket yet returns null at once.
    /// </summary>
    private DbParameterBase EntityParameterCollectionAcquire(DbParameterBase parameter)
    {
      List<DbParameterBase> parameterCollection;
      if (!GenericParameters.TryGetValue(parameter.DbType, out parameterCollection))
        return null;

      return FindMatchingParameter(parameterCollection, parameter);
    }

    /// <summary>
    /// Tries "p" + index and advances the index after each try until the name is unused. Example:
    /// index 0 with "p0" already registered tries p0, then p1; it returns "p1" and leaves the index
    /// at 2. The invariant culture keeps digits stable across locales.
    /// </summary>
    protected virtual string GenerateParameterName()
    {
      string uniqueName;

      do
      {
        uniqueName = "p" + parameterIndex.ToString(CultureInfo.InvariantCulture);
        ++parameterIndex;
      }
      while (GetParameters().Any(parameter => parameter.ParameterName == uniqueName));
      return uniqueName;
    }
    
    /// <summary>
    /// Resolves the DbType first, which also forces Input direction, and then lets
    /// SetParameterDbType adjust the value and final type.
    /// </summary>
    internal void ConfigureParameter(DbParameterBase parameter, TypedExpression property)
    {
      DbType type = ResolveDbType(parameter, property);
      SetParameterDbType(parameter, parameter.Value, type, property);
    }

    protected virtual void SetParameterDbType(DbParameterBase parameter, object value, DbType type, TypedExpression property)
    {
      // Guids are sent as text: a Guid value becomes its ToString() form and the type becomes
      // AnsiString. Any other value is left as it is, but the type is still AnsiString.
      if (type == DbType.Guid)
      {
        if (value != null && value is Guid)
          parameter.Value = ((Guid)value).ToString();
        parameter.DbType = DbType.AnsiString;
        return;
      }
      parameter.DbType = type;
    }

    /// <summary>
    /// DbType.DateTime2 serves as a marker for "no kind matched". Any primitive kind not listed in
    /// the switch keeps it and ends in ErrorFactory.Unexpected, so DateTime2 can never be returned
    /// from here.
    /// </summary>
    protected DbType ResolveDbType(DbParameterBase parameter, TypedExpression property)
    {
      if (parameter == null)
        throw new ArgumentNullException("parameter");
      if (property == null)
        throw new ArgumentNullException("typeUsage");

      // Always reset to Input. Procedure parameters therefore set their real direction only after
      // typing.
      parameter.Direction = ParameterDirection.Input;

      DbType type = DbType.DateTime2;

      switch (property.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.String:
          type = DbType.String;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Int32:
          type = DbType.Int32;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Int64:
          type = DbType.Int64;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Double:
          type = DbType.Double;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Decimal:
          type = DbType.Decimal;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.DateTime:
          type = DbType.DateTime;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Int16:
          type = DbType.Int16;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Byte:
          // Byte, SByte, Guid and DateTimeOffset go through virtual hooks, so a derived builder
          // can map them differently. The base hooks simply use the same-named DbType.
          type = ResolveByteDbType(parameter, property);
          break;
        case PrimitiveTypeKind.SByte:
          type = ResolveSByteDbType(parameter, property);
          break;
        case PrimitiveTypeKind.Single:
          type = DbType.Single;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Time:
          type = DbType.Time;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Binary:
          type = DbType.Binary;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Boolean:
          type = DbType.Boolean;
          parameter.DbType = type;
          break;
        case PrimitiveTypeKind.Guid:
          type = ResolveGuidDbType(parameter, property);
          break;
        case PrimitiveTypeKind.DateTimeOffset:
          type = ResolveDateTimeOffsetDbType(parameter, property);
          break;
        case PrimitiveTypeKind.Geometry:
        case PrimitiveTypeKind.Geography:
          // Spatial kinds take the type from the default spatial services but do not assign it to
          // the parameter here; SetParameterDbType does that afterwards.
          type = EntitySpatialServices.Default.DbType;
          break;
      }

      if (type == DbType.DateTime2)
        throw ErrorFactory.Unexpected(property);

      return type;
    }

    protected virtual DbType ResolveGuidDbType(DbParameterBase parameter, TypedExpression property)
    {
      parameter.DbType = DbType.Guid;
      return parameter.DbType;
    }

    protected virtual DbType ResolveByteDbType(DbParameterBase parameter, TypedExpression property)
    {
      parameter.DbType = DbType.Byte;
      return parameter.DbType;
    }

    protected virtual DbType ResolveSByteDbType(DbParameterBase parameter, TypedExpression property)
    {
      parameter.DbType = DbType.SByte;
      return parameter.DbType;
    }

    protected virtual DbType ResolveDateTimeOffsetDbType(DbParameterBase parameter, TypedExpression property)
    {
      parameter.DbType = DbType.DateTimeOffset;
      return parameter.DbType;
    }

    /// <summary>
    /// Value parameters get a fresh generated name. Because CreateParameter may return an
    /// already-registered match, the returned object can carry an earlier name, and the generated
    /// one is simply consumed.
    /// </summary>
    public DbParameterBase CreateValueParameter(ConstantExpression parameter)
    {
      DbParameterBase dbParameter = CreateParameter();
      dbParameter.ParameterName = GenerateParameterName();
      return CreateParameter(dbParameter, parameter, parameter.Value);
    }

    /// <summary>
    /// Keeps the name given in the expression and a null value, so reuse matching compares
    /// parameters with no value.
    /// </summary>
    public DbParameterBase CreateProcedureParameter(ParameterReferenceExpression parameter)
    {
      DbParameterBase dbParameter = CreateParameter();
      dbParameter.ParameterName = parameter.ParameterName;
      dbParameter = CreateParameter(dbParameter, parameter, null);
      // Typing a parameter makes it an input one, so the direction is set after.
      dbParameter.Direction = ToParameterDirection(parameter.Mode);
      return dbParameter;
    }

    /// <summary>
    /// The value is assigned before typing so that SetParameterDbType can convert it, for example a
    /// Guid into a string. With reuse on, a different existing match is returned and the new
    /// parameter is never registered.
    /// </summary>
    private DbParameterBase CreateParameter(DbParameterBase dbParameter, TypedExpression property, object value)
    {
      dbParameter.Value = value;

      ConfigureParameter(dbParameter, property);

      if (ProviderSettings.DmlOptions().ReuseParameters())
      {
        DbParameterBase existingParameter = EntityParameterCollectionAcquire(dbParameter);

        if (existingParameter != null && existingParameter != dbParameter)
          return existingParameter;
      }

      EntityParameterCollectionAdd(dbParameter);

      return dbParameter;
    }

    /// <summary>
    /// Unlike CreateProcedureParameter, these parameters are neither registered nor matched for
    /// reuse, and their values stay unset. The list only mirrors the function's arguments in order.
    /// </summary>
    public virtual List<DbParameterBase> CreateProcedureParameters(DbFunctionExpression function)
    {
      List<DbParameterBase> result = new List<DbParameterBase>();
      foreach (ParameterReferenceExpression sourceParameter in function.GetArguments())
      {
        DbParameterBase dbParameter = CreateParameter();

        dbParameter.ParameterName = sourceParameter.ParameterName;

        ConfigureParameter(dbParameter, sourceParameter);
        // Typing a parameter makes it an input one, so the direction is set after.
        dbParameter.Direction = ToParameterDirection(sourceParameter.Mode);

        result.Add(dbParameter);
      }
      return result;
    }
    
    /// <summary>
    /// Any mode outside the four listed ends in NotSupportedException.
    /// </summary>
    protected ParameterDirection ToParameterDirection(System.Data.Entity.Core.Metadata.Edm.ParameterMode direction)
    {
      switch (direction)
      {
        case System.Data.Entity.Core.Metadata.Edm.ParameterMode.In:
          return ParameterDirection.Input;
        case System.Data.Entity.Core.Metadata.Edm.ParameterMode.InOut:
          return ParameterDirection.InputOutput;
        case System.Data.Entity.Core.Metadata.Edm.ParameterMode.Out:
          return ParameterDirection.Output;
        case System.Data.Entity.Core.Metadata.Edm.ParameterMode.ReturnValue:
          return ParameterDirection.ReturnValue;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Returns the original names of the non-return-value parameters in command order, so callers
    /// can map old names to the generated ones. A command with no parameters returns an empty list
    /// straight away.
    /// </summary>
    internal List<string> RenameCommandParameters(DbCommand command, List<TypedExpression> properties)
    {
      List<string> parameterNames = new List<string>();
      if (command.Parameters.Count == 0)
        return parameterNames;

      for (int i = 0; i < command.Parameters.Count; ++i)
      {
        DbParameterBase parameter = (DbParameterBase)command.Parameters[i];

        // Return-value parameters keep their names and are never registered; only the matching
        // entry in properties, if given, is dropped.
        if (parameter.Direction == ParameterDirection.ReturnValue)
        {
          if (properties != null)
            properties.RemoveAt(i);
        }
        else
        {
          parameterNames.Add(parameter.ParameterName);
          parameter.ParameterName = GenerateParameterName();
          if (ProviderSettings.DmlOptions().ReuseParameters())
          {
            DbParameterBase existingParameter = EntityParameterCollectionAcquire(parameter);

            if (existingParameter != null && existingParameter != parameter)
            {
              // The command slot is overwritten with the shared earlier parameter, and the renamed
              // local one is discarded without being registered.
              command.Parameters[i] = existingParameter;
              continue;
            }
          }
          EntityParameterCollectionAdd(parameter);
        }
      }
      return parameterNames;
    }

    /// <summary>
    /// A value that converts to null is not sent as-is. Instead the parameter, cast to
    /// TypedExpression, is tagged with NullSpatialValueCode and keeps its value and type; otherwise
    /// the converted value and the spatial DbType are applied.
    /// </summary>
    protected static void ConvertSpatialParameter(DbParameter parameter)
    {
      object value = SpatialValueConverter.ToProviderValue(parameter.Value);
      if (value == null)
      {
        ((TypedExpression)(object)parameter).DatabaseSpecificType = NullSpatialValueCode;
        return;
      }

      parameter.Value = EntitySpatialServices.Default.ConvertToDbValue(value);
      parameter.DbType = EntitySpatialServices.Default.DbType;
    }

    /// <summary>
    /// Both null and DBNull results are tagged with NullBinaryValueCode. Otherwise the value is
    /// replaced by GetCoordinateSystemId applied to the original value, not to the converted one.
    /// </summary>
    protected static void NormalizeBinaryParameter(DbParameter parameter)
    {
      object value = SpatialValueConverter.ToProviderValue(parameter.Value);
      if (value == null || value == DBNull.Value)
      {
        ((TypedExpression)(object)parameter).DatabaseSpecificType = NullBinaryValueCode;
        return;
      }

      parameter.Value = SpatialValueConverter.GetCoordinateSystemId(parameter.Value);
    }

    /// <summary>
    /// Unlike ConvertSpatialParameter, no null check is made, so the converted value is always
    /// passed to ConvertToDbValue.
    /// </summary>
    internal static void ConvertSpatialValue(DbParameter parameter)
    {
      object value = SpatialValueConverter.ToProviderValue(parameter.Value);
      parameter.Value = EntitySpatialServices.Default.ConvertToDbValue(value);
      parameter.DbType = EntitySpatialServices.Default.DbType;
    }

    /// <summary>
    /// The source parameter name is this name minus "_srid"; for example "p3_srid" looks for "p3"
    /// by exact comparison. If no name ends with the suffix or no source is found, the method
    /// throws.
    /// </summary>
    internal static void SetDependentSrid(DbParameter parameter, IEnumerable<DbParameter> parameters)
    {
      if (!parameter.ParameterName.EndsWith(SridSuffix))
        throw new InvalidOperationException(string.Format("Invalid DependentSpatialSrid parameter name '{0}'.", parameter.ParameterName));

      string sourceParameterName = parameter.ParameterName.Remove(parameter.ParameterName.Length - SridSuffix.Length);
      DbParameter sourceParameter = null;
      foreach (DbParameter p in parameters)
      {
        if (p.ParameterName == sourceParameterName)
        {
          sourceParameter = p;
          break;
        }
      }

      if (sourceParameter == null)
        throw new InvalidOperationException(string.Format("Invalid source in DependentSpatialSrid parameter '{0}'.", parameter.ParameterName));

      int srid = SpatialValueConverter.GetCoordinateSystemId(sourceParameter.Value);
      // An id of 0 or -1 leaves the parameter's current value untouched; any other id overwrites
      // it.
      if (srid != 0 && srid != -1)
        parameter.Value = srid;
    }
  }
}
