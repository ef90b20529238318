using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Synchronization.Data;
using Devart.Data;
using System.Globalization;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Provides functionality for provisioning database for synchronization
  /// </summary>
  public abstract class SyncScopeProvisioning
  {
    /// <summary>
    /// Created once in the constructor; every property and database call on this class goes through
    /// it.
    /// </summary>
    internal SyncConnection syncConnection = null;

    private string scopeName = null;
    private SyncScopeProvisioningType provisioningType;
    private SyncTableProvisioningCollection tables;
    private Guid templateConfigId;
    private string userComment;

    internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

    protected abstract SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription table);

    /// <summary>
    /// Initializes a new instance of the SyncScopeProvisioning class that provisions an empty scope or template.
    /// </summary>
    protected SyncScopeProvisioning()
    {
      // Without a connection the sync connection wraps none; Tables starts empty.
      this.syncConnection = CreateSyncConnection(null);
      tables = new SyncTableProvisioningCollection();
    }

    /// <summary>
    /// Initializes a new instance of the SyncScopeProvisioning class that provisions a scope or template with a DbSyncScopeDescription.
    /// </summary>
    /// <param name="connection">A DbConnection to a database to provision.</param>
    /// <param name="scopeDescription">A DbSyncScopeDescription that will define the set of Tables that get provisioned.</param>
    /// <param name="provisioningType">Enum that specfies whether we are provisioning a template or scope.</param>
    protected SyncScopeProvisioning(DbConnection connection, DbSyncScopeDescription scopeDescription, SyncScopeProvisioningType provisioningType)
    {
      if (connection == null)
      {
        throw new ArgumentNullException("connection");
      }

      // Must come before Connection and CommandTimeout are set, because both are routed through
      // syncConnection.
      this.syncConnection = CreateSyncConnection(connection);

      this.provisioningType = provisioningType;

      tables = new SyncTableProvisioningCollection();

      Connection = connection;
      // Default timeout of 30, applied before the tables are populated.
      CommandTimeout = 30;

      // A null description leaves Tables empty and the scope unnamed.
      PopulateFromScopeDescription(scopeDescription);
    }

    /// <summary>
    /// Gets or sets the Command timeout for executing the commands.
    /// </summary>
    public int CommandTimeout
    {
      get { return this.syncConnection.CommandTimeout; }
      set { this.syncConnection.CommandTimeout = value; }
    }

    /// <summary>
    /// Gets or sets the prefix used for the names of the synchronization objects.
    /// </summary>
    public string ObjectPrefix
    {
      get { return this.syncConnection.DefaultObjectPrefix; }
      set
      {
        this.syncConnection.DefaultObjectPrefix = value;
        // Pushes the new prefix to tables already added; tables added later copy it in
        // PopulateFromScopeDescription.
        foreach (SyncTableProvisioning table in this.tables)
          table.ObjectPrefix = value;
      }
    }

    /// <summary>
    /// Gets or sets the schema used for the synchronization objects.
    /// </summary>
    public string ObjectSchema
    {
      get { return this.syncConnection.DefaultSchema; }
      set
      {
        this.syncConnection.DefaultSchema = value;
        // Pushes the new schema to tables already added, in the same way as ObjectPrefix.
        foreach (SyncTableProvisioning table in this.tables)
          table.ObjectSchema = value;
      }
    }

    /// <summary>
    /// The name of the scope being provisioned.  This value is read-only.
    /// </summary>
    public string ScopeName
    {
      get { return scopeName; }
    }

    /// <summary>
    /// The tables collection.  This value is read-only.
    /// </summary>
    public SyncTableProvisioningCollection Tables
    {
      get { return tables; }
    }

    /// <summary>
    /// User comment information for this scope.
    /// </summary>
    public string UserComment
    {
      get { return userComment; }
      set { userComment = value; }
    }

    /// <summary>
    /// Determines whether a scope exists by the given name.
    /// </summary>
    /// <param name="scopeName">The name of the scope or template.</param>
    /// <returns>True if a scope exists in the database with the given name.</returns>
    public bool ScopeExists(string scopeName)
    {
      try
      {
        return syncConnection.ScopeExists(scopeName);
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        // Rethrows with the original stack after logging.
        throw;
      }
    }

    /// <summary>
    /// Provisions all of the tables that are specified in SyncTables with the specified options.
    /// The six options for each table are: 
    /// * CreateProcedures - type of sync adapter stored procedures to create.
    /// * CreateProceduresForAdditionalScope - type of sync adapter stored procedures 
    ///      to create specifically for an additional scope if ApplicationSchemaOption is UsePreexistingApplicationSchema.
    /// * CreateTable - whether or not to create base tables for upgrade, UseExistingBaseTable or CreateOrUseExistingBaseTable for re-use,
    ///      or Skip to not modify the base tables.
    /// * CreateTrackingTable - whether or not to create tracking tables for upgrade, UseExistingTrackingTable or CreateOrUseExistingTrackingTable for re-use,
    ///      or Skip to not modify the tracking tables.
    /// * PopulateTrackingTable - precondition: CreateTrackingTable or UseExistingTrackingTable must be true.
    ///      PopulateTrackingTable will cause the tracking table to be populated based off what data already exists in the base table.
    /// * CreateTriggers - type of triggers to create.
    /// </summary>
    public void Apply()
    {
      this.syncConnection.BeginConnection();

      try
      {
        SyncTracer.Info("----- Provisioning {2} '{0}' on Database '{1}' -----",
          this.ScopeName, this.syncConnection.DbConnection.Database, this.provisioningType.ToString());

        // Passes false here, while PopulateFromTemplate passes true.
        this.syncConnection.VerifyRuntimeAndSchemaVersionsMatch(false);

        // if the scope exists and is currently being provisioned cannot provision until completed
        this.syncConnection.ThrowExceptionIfProvisioning(scopeName);

        // Provision opens and ends the connection again inside the Begin/End pair started here.
        Provision(provisioningType);

        SyncTracer.Info("--- END Provisioning {2} '{0}' on Database '{1}' ---",
          this.ScopeName, this.syncConnection.DbConnection.Database, this.provisioningType.ToString());
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        throw;
      }
      finally
      {
        syncConnection.EndConnection();
      }
    }

    /// <summary>
    /// Generates a script that will roughly provision of the tables with the specified options.  This script is not runnable as-is.
    /// It is intended for diagnostics purposes.  The six options for each table are: 
    /// * CreateProcedures - type of sync adapter stored procedures to create.
    /// * CreateProceduresForAdditionalScope - type of sync adapter stored procedures 
    ///      to create specifically for an additional scope if ApplicationSchemaOption is UsePreexistingApplicationSchema.
    /// * CreateTable - whether or not to create base tables for upgrade, UseExistingBaseTable or CreateOrUseExistingBaseTable for re-use,
    ///      or Skip to not modify the base tables.
    /// * CreateTrackingTable - whether or not to create tracking tables for upgrade, UseExistingTrackingTable or CreateOrUseExistingTrackingTable for re-use,
    ///      or Skip to not modify the tracking tables.
    /// * PopulateTrackingTable - precondition: CreateTrackingTable or UseExistingTrackingTable must be true.
    ///      PopulateTrackingTable will cause the tracking table to be populated based off what data already exists in the base table.
    /// * CreateTriggers - type of triggers to create.
    /// </summary>
    /// <returns>A script that will roughly perform the actions to create the scope on the database.</returns>
    public string Script()
    {
      this.syncConnection.BeginConnection();
      // While recording, the provisioning commands are collected into Script.
      this.syncConnection.BeginScriptRecording();

      try
      {
        SyncTracer.Info("----- Scripting Creation of {2} '{0}' on Database '{1}' -----",
          this.ScopeName, this.syncConnection.DisplayDatabaseName, this.provisioningType.ToString());

        this.syncConnection.VerifyRuntimeAndSchemaVersionsMatch(false);

        try
        {
          Provision(provisioningType);

          // The finally block below runs after Script is read but before the value is returned.
          return this.syncConnection.Script;
        }
        finally
        {
          // Recording stops before the connection ends, whether or not Provision threw.
          this.syncConnection.EndScriptRecording();
          this.syncConnection.EndConnection();

          SyncTracer.Info("--- END Scripting Creation of {2} '{0}' on Database '{1}' ---",
            this.ScopeName, this.syncConnection.DisplayDatabaseName, this.provisioningType.ToString());
        }
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        throw;
      }
    }

    /// <summary>
    /// Populates the Tables collection from an existing DbSyncScopeDescription.  This will clear the Tables collection and
    /// any changes made there will be lost.
    /// </summary>
    /// <param name="scopeDescription">A valid scope description to populate from.</param>
    public void PopulateFromScopeDescription(DbSyncScopeDescription scopeDescription)
    {
      try
      {
        // Resets template state, so the next Provision writes a new configuration entry instead of
        // reusing a template's.
        this.tables.Clear();
        this.templateConfigId = Guid.Empty;

        if (scopeDescription != null)
        {
          SyncTracer.Info("----- Populating {0} Provisioning from Scope Description for '{1}' -----", this.provisioningType.ToString(), scopeDescription.ScopeName);

          // Throws when the name is empty or there are no tables; Tables has already been cleared
          // by then.
          CheckScopeDescription(scopeDescription);

          this.userComment = scopeDescription.UserComment;
          this.scopeName = scopeDescription.ScopeName;

          foreach (DbSyncTableDescription tableDescription in scopeDescription.Tables)
          {
            SyncTracer.Info("Adding Table Provisioning for '{0}'", tableDescription.GlobalName);

            var tableProvisioning = this.CreateTableProvisioning(this.Connection, tableDescription);
            // Tables copy the prefix and schema that are current when they are added.
            tableProvisioning.ObjectPrefix = this.ObjectPrefix;
            tableProvisioning.ObjectSchema = this.ObjectSchema;

            this.tables.Add(tableProvisioning);
          }

          SyncTracer.Info("--- END Populating {0} Provisioning from Scope Description for '{1}' ---", this.provisioningType.ToString(), scopeDescription.ScopeName);
        }
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        throw;
      }
    }

    /// <summary>
    /// Populates the Tables collection from a template that has previously been provisioned on the database.
    /// Any changes to the Tables collection made previously will be lost.
    /// </summary>
    /// <param name="scopeName">The name of the scope to be created.</param>
    /// <param name="templateName">The name of the template to populate from.</param>
    public void PopulateFromTemplate(string scopeName, string templateName)
    {
      this.syncConnection.BeginConnection();

      try
      {
        if (string.IsNullOrEmpty(scopeName))
          throw new ArgumentException("scopeName");

        if (string.IsNullOrEmpty(templateName))
          throw new ArgumentException("templateName");

        // A template cannot be built from a template; only Scope provisioning may call this.
        if (this.provisioningType == SyncScopeProvisioningType.Template)
          throw new DbProvisioningException("Cannot populate a template from a template.  To call PopulateFromTemplate, you must be creating a Scope, not a template.  Please specify SqlSyncScopeProvisioningType.Scope in the constructor of SqlSyncScopeProvisioning.");

        SyncTracer.Info("----- Populating Scope Provisioning from Scope Template '{0}' for '{1}' -----", templateName, scopeName);

        this.syncConnection.VerifyRuntimeAndSchemaVersionsMatch(true);

        this.scopeName = scopeName;
        this.Tables.Clear();

        // The template's configuration id is stored so Provision reuses it rather than writing a
        // new entry.
        SyncProviderScopeConfiguration providerConfig = this.syncConnection.ReadScopeConfigurationForTemplate(templateName);
        this.templateConfigId = providerConfig.ConfigurationId;

        foreach (SyncProviderAdapterConfiguration adapterConfig in providerConfig.AdapterConfigurations)
        {
          var desc = new DbSyncTableDescription();
          desc.LocalName = this.syncConnection.UnqoteName(adapterConfig.TableName);
          desc.GlobalName = this.syncConnection.UnqoteName(adapterConfig.GlobalTableName);

          foreach (DbSyncColumnDescription column in adapterConfig.Columns)
            desc.Columns.Add(column);

          var table = this.CreateTableProvisioning(this.syncConnection.DbConnection, desc);

          table.ObjectPrefix = this.ObjectPrefix;
          table.ObjectSchema = this.ObjectSchema;
          table.SelectChangesProcName = adapterConfig.SelectChangesProcName;
          table.FilterClause = adapterConfig.FilterClause;

          SyncTracer.Info("Adding Table Provisioning for Local Table '{0}'", table.LocalName);
          SyncTracer.Info(1, "FilterClause: {0}", table.FilterClause ?? string.Empty);

          foreach (string fColumn in adapterConfig.FilterColumns)
          {
            SyncTracer.Info(1, "FilterColumn: {0}", "[" + fColumn + "]");
            // Columns are looked up by their bracketed name, so the column description must be
            // keyed as "[name]".
            table.FilterColumns.Add(desc.Columns["[" + fColumn + "]"]);
          }

          foreach (SyncProviderFilterParameter fParam in adapterConfig.FilterParameters)
          {
            DbParameter param = this.syncConnection.CreateParameter();
            param.ParameterName = fParam.ParameterName;
            // Only the parameter names are copied; the caller must set values before Apply, or
            // CheckScopeParameters rejects them.
            table.FilterParameters.Add(param);
          }

          this.Tables.Add(table);
        }

        //Sync templates - defaults must be false unless explicitly set to true
        this.SetCreateTableDefault(DbSyncCreationOption.Skip);
        this.SetCreateTrackingTableDefault(DbSyncCreationOption.Skip);
        this.SetPopulateTrackingTableDefault(DbSyncCreationOption.Skip);
        this.SetCreateTriggersDefault(DbSyncCreationOption.Skip);
        this.SetCreateProceduresDefault(DbSyncCreationOption.Skip);
        this.SetCreateProceduresForAdditionalScopeDefault(DbSyncCreationOption.Skip);

        //Sets a flag that signifies the table was created from a template
        foreach (SyncTableProvisioning table in this.Tables)
        {
          table.FromTemplate = true;
        }
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        throw;
      }
      finally
      {
        this.syncConnection.EndConnection();

        // Logged from the finally block, so it is written even when population fails.
        SyncTracer.Info("--- END Populating Scope Provisioning from Scope Template '{0}' for '{1}' ---", templateName, scopeName);
      }
    }

    /// <summary>
    /// Determines whether a template exists by the given name.
    /// </summary>
    /// <param name="templateName">The name of the template to be looked up.</param>
    /// <returns>True if a template exists in the database with the given name.</returns>
    public bool TemplateExists(string templateName)
    {
      try
      {
        if (string.IsNullOrEmpty(templateName))
          throw new ArgumentException("templateName");

        this.syncConnection.VerifyRuntimeAndSchemaVersionsMatch(false);
        return this.syncConnection.TemplateExists(templateName);
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        throw;
      }
    }

    /// <summary>
    /// Sets the CreateProcedures action option for all of the SyncTables.
    /// </summary>
    /// <param name="defaultOption">The bulk default option.</param>
    public void SetCreateProceduresDefault(DbSyncCreationOption defaultOption)
    {
      foreach (SyncTableProvisioning table in this.tables)
      {
        table.CreateProcedures = defaultOption;
      }
    }

    /// <summary>
    /// Sets the CreateProceduresForAdditionalScope action option for all of the SyncTables.
    /// </summary>
    /// <param name="defaultOption">The bulk default option.</param>
    public void SetCreateProceduresForAdditionalScopeDefault(DbSyncCreationOption defaultOption)
    {
      foreach (SyncTableProvisioning table in this.tables)
      {
        table.CreateProceduresForAdditionalScope = defaultOption;
      }
    }

    /// <summary>
    /// Sets the CreateTable action option for all of the SyncTables.
    /// </summary>
    /// <param name="defaultOption">The bulk default option.</param>
    public void SetCreateTableDefault(DbSyncCreationOption defaultOption)
    {
      foreach (SyncTableProvisioning table in this.tables)
      {
        table.CreateTable = defaultOption;
      }
    }

    /// <summary>
    /// Sets the CreateTrackingTable action option for all of the SyncTables.
    /// </summary>
    /// <param name="defaultOption">The bulk default option.</param>
    public void SetCreateTrackingTableDefault(DbSyncCreationOption defaultOption)
    {
      foreach (SyncTableProvisioning table in this.tables)
      {
        table.CreateTrackingTable = defaultOption;
      }
    }

    /// <summary>
    /// Sets the CreateTriggers action option for all of the SyncTables.
    /// </summary>
    /// <param name="defaultOption">The bulk default option.</param>
    public void SetCreateTriggersDefault(DbSyncCreationOption defaultOption)
    {
      foreach (SyncTableProvisioning table in this.tables)
      {
        table.CreateTriggers = defaultOption;
      }
    }

    /// <summary>
    /// Sets the PopulateTrackingTable action option for all of the SyncTables.
    /// </summary>
    /// <param name="defaultOption">The bulk default option.</param>
    public void SetPopulateTrackingTableDefault(DbSyncCreationOption defaultOption)
    {
      foreach (SyncTableProvisioning table in this.tables)
      {
        table.PopulateTrackingTable = defaultOption;
      }
    }

    /// <summary>
    /// Builds one adapter configuration per table, in the same order as Tables.
    /// </summary>
    internal SyncProviderScopeConfiguration GetProviderConfig()
    {
      SyncProviderScopeConfiguration providerConfig = new SyncProviderScopeConfiguration();
      providerConfig.IsTemplate = (this.provisioningType == SyncScopeProvisioningType.Template);

      foreach (SyncTableProvisioning table in this.tables)
      {
        var adapterConfig = table.GetAdapterConfig();
        providerConfig.AdapterConfigurations.Add(adapterConfig);
      }
      return providerConfig;
    }

    //////////////////////////////////////////////////////////////////
    // PRIVATE PROPERTIES
    //////////////////////////////////////////////////////////////////

    private DbConnection Connection
    {
      get { return syncConnection.DbConnection; }
      set { syncConnection.DbConnection = value; }
    }

    //////////////////////////////////////////////////////////////////
    // PRIVATE METHODS
    //////////////////////////////////////////////////////////////////

    private void Provision(SyncScopeProvisioningType provisioningType)
    {
      // Runs in one ReadCommitted transaction; any failure rolls back every entry and table
      // written here.
      this.syncConnection.BeginConnection();

      var tran = this.syncConnection.DbConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

      try
      {
        // A scope built from a template skips store object creation, because the template's
        // provisioning created them.
        bool provisioningScope = (provisioningType == SyncScopeProvisioningType.Template)
          || (provisioningType == SyncScopeProvisioningType.Scope && this.templateConfigId == Guid.Empty);

        if (provisioningScope)
        {
          this.syncConnection.CreateStoreObjects();
        }

        // determine whether we actually have a template that exists, 
        //  or whether we will get an empty GUID meaning we need to create
        //  a new template entry to save
        Guid tmpId = this.templateConfigId;

        // An empty id means no template was used, so a new configuration entry is saved under a
        // fresh id.
        if (tmpId == Guid.Empty)
        {
          tmpId = Guid.NewGuid();

          SyncProviderScopeConfiguration providerConfig = this.GetProviderConfig();
          string configString = SyncUtils.SerializeObject<SyncProviderScopeConfiguration>(providerConfig);
          this.syncConnection.AddScopeConfigEntry(tmpId, configString);
        }

        switch (provisioningType)
        {
          case SyncScopeProvisioningType.Scope:
            this.CheckScopeParameters();

            SyncProviderScopeParameters paramDesc = this.GetParameterDescription();
            if (paramDesc.AdapterParameters.Count > 0)
            {
              this.TraceParameters(paramDesc);
              // The description is built a second time here; both calls read the same table state.
              string paramString = SyncUtils.SerializeObject<SyncProviderScopeParameters>(GetParameterDescription());
              this.syncConnection.AddScopeParametersEntry(this.scopeName, paramString);
            }

            // The scope gets its own new id and points to the configuration id tmpId.
            this.syncConnection.AddScopeEntry(Guid.NewGuid(), this.scopeName, tmpId, this.userComment); //Guid.NewGuid() represents the new id created for this scope
            break;

          case SyncScopeProvisioningType.Template:
            this.CheckTemplateParameters();

            this.syncConnection.AddScopeTemplateEntry(this.scopeName, tmpId, this.userComment);
            break;
        }

        foreach (SyncTableProvisioning table in this.tables)
        {
          // Tables are provisioned in collection order, after the scope or template entry is
          // written.
          table.Provision();
        }

        // Marks the configuration with status 'C' only after every table has succeeded.
        this.syncConnection.UpdateScopeStatus(tmpId, 'C');

        if (tran != null)
          tran.Commit();
      }
      catch (Exception e)
      {
        if (tran != null)
          tran.Rollback();

        // Rethrowing with "throw e" resets the stack trace to this line.
        throw e;
      }
      finally
      {
        this.syncConnection.EndConnection();
      }
    }

    private void TraceParameters(SyncProviderScopeParameters parameterDescription)
    {
      if (SyncTracer.IsInfoEnabled())
      {
        foreach (SyncProviderAdapterParameters tableParams in parameterDescription.AdapterParameters)
        {
          SyncTracer.Info("FilterParameters for Table '{0}'", tableParams.TableName);

          foreach (SyncProviderFilterParameter filterParam in tableParams.FilterParameters)
            SyncTracer.Info(1, "Parameter Value for {0}: {1}", filterParam.ParameterName, filterParam.Value);
        }
      }
    }

    /// <summary>
    /// Only tables that have filter parameters appear; a result with no adapters means nothing is
    /// stored.
    /// </summary>
    private SyncProviderScopeParameters GetParameterDescription()
    {
      SyncProviderScopeParameters providerParameters = new SyncProviderScopeParameters();

      foreach (SyncTableProvisioning table in this.tables)
      {
        if (table.FilterParameters.Count > 0)
        {
          SyncProviderAdapterParameters adapterParams = new SyncProviderAdapterParameters();
          adapterParams.TableName = table.LocalName;

          foreach (DbParameter parameter in table.FilterParameters)
          {
            SyncProviderFilterParameter filterParam = new SyncProviderFilterParameter(parameter);
            adapterParams.FilterParameters.Add(filterParam);
          }

          providerParameters.AdapterParameters.Add(adapterParams);
        }
      }

      return providerParameters;
    }

    /// <summary>
    /// Determine if anything about the scope parameters is improperly configured.
    /// If any table uses a parameter it must be used from a template and the value(s) can't be null, and vice versa.
    /// </summary>
    private void CheckScopeParameters()
    {
      if (this.provisioningType == SyncScopeProvisioningType.Scope)
      {
        foreach (SyncTableProvisioning table in Tables)
        {
          // Scopes from a template need a value for every filter parameter; other scopes must have
          // no filter parameters at all.
          if (this.templateConfigId != Guid.Empty)
          {
            foreach (DbParameter param in table.FilterParameters)
            {
              if (CheckOnNull(param))
                throw new DbProvisioningException(string.Format(CultureInfo.CurrentCulture,
                  "Scopes created from a template must define values for each of the FilterParameters.  Parameter '{0}' on Table '{1}' is missing a value.  Please ensure that values have been given for all FilterParameters.",
                  param.ParameterName, table.LocalName));
            }

            if (table.FilterParameters.Count > 0)
            {
              // Runs the template's select-changes procedure once to check the values against the
              // database.
              ExecuteCommandWithParameters(table);
            }
          }
          else if (table.FilterParameters.Count != 0)
          {
            throw new DbProvisioningException(string.Format(CultureInfo.CurrentCulture,
              "Scopes not created from a template cannot have FilterParameters.  Parameter '{0}' was found on Table '{1}'.  Please ensure that no FilterParameters are being defined on a scope that is not created from a template.",
              table.FilterParameters[0].ParameterName, table.LocalName));
          }
        }
      }
    }

    /// <summary>
    /// A template is not allowed to have any parameter values.
    /// </summary>
    private void CheckTemplateParameters()
    {
      if (this.provisioningType == SyncScopeProvisioningType.Template)
      {
        foreach (SyncTableProvisioning table in Tables)
        {
          foreach (DbParameter param in table.FilterParameters)
          {
            // Any non-null value, DBNull excepted, makes the template invalid.
            if (!CheckOnNull(param))
              throw new DbProvisioningException(string.Format(CultureInfo.CurrentCulture,
                "Template definitions are not allowed to have values assigned to a FilterParameter.  Parameter '{0}' on Table '{1}' was found to have a value.  Values are only defined in scopes that are created using the template.",
                param.ParameterName, table.LocalName));
          }
        }
      }
    }

    /// <summary>
    /// For partitioning, we will have to pass parameters to the select changes calls to
    /// ensure that they will initialize successfully.  This is a required check, as missing
    /// values will cause exceptions with native clients as they use the default values (usually null)
    /// for the parameters.
    /// </summary>
    /// <param name="table">SyncTableProvisioning</param>
    protected virtual void ExecuteCommandWithParameters(SyncTableProvisioning table)
    {
      this.syncConnection.BeginConnection();

      try
      {
        using (DbCommand command = (DbCommand)this.syncConnection.CreateDbCommandForStroredProcedure(table.SelectChangesProcName))
        {
          // Fixed arguments for a single initializing call; only the filter parameter values are
          // under test.
          command.Parameters["sync_min_timestamp"].Value = int.MaxValue;
          command.Parameters["sync_metadata_only"].Value = 0;
          command.Parameters["sync_scope_local_id"].Value = 1;
          command.Parameters["sync_initialize"].Value = 1;

          foreach (DbParameter param in table.FilterParameters)
          {
            try
            {
              // A parameter name the procedure lacks surfaces as IndexOutOfRangeException and is
              // reported as a provisioning error.
              command.Parameters[param.ParameterName].Value = param.Value;
            }
            catch (IndexOutOfRangeException e)
            {
              throw new DbProvisioningException(string.Format(CultureInfo.CurrentCulture,
                  "A FilterParameter '{0}' was found on table '{1}' which is not specified on the procedure '{2}'.  Please ensure that no FilterParameters have been added that are not defined by the template.", param.ParameterName, table.LocalName, table.SelectChangesProcName), e);
            }
          }

          try
          {
            using (DbDataReader reader = command.ExecuteReader())
            {
              // Reading one row is enough to make the database evaluate the parameter values.
              reader.Read();
            }
          }
          catch (FormatException e)
          {
            throw new DbProvisioningException(string.Format(CultureInfo.CurrentCulture,
              "A value given for a FilterParameter on table '{0}' was found to be incompatible with that parameter's type. ", table.LocalName), e);
          }
          catch (Exception e)
          {
            throw new DbProvisioningException(string.Format(CultureInfo.CurrentCulture,
              "An exception occurred when checking the FilterParameter values given to the procedure '{0}' for table '{1}'.  See the inner exception for more details.", table.SelectChangesProcName, table.LocalName), e);
          }
        }
      }
      finally
      {
        this.syncConnection.EndConnection();
      }
    }

    /// <summary>
    /// Scope descriptions must have a name and have at least one table in them.
    /// </summary>
    /// <param name="scopeDesc">DbSyncScopeDescription</param>
    private void CheckScopeDescription(DbSyncScopeDescription scopeDesc)
    {
      if (string.IsNullOrEmpty(scopeDesc.ScopeName))
      {
        throw new DbProvisioningException("Cannot use a DbSyncScopeDescription with an empty scope name for scope provisioning.");
      }

      if (scopeDesc.Tables.Count == 0)
      {
        throw new DbProvisioningException("Cannot provision a scope that includes zero tables.  Please add tables to your DbSyncScopeDescription to define the set of tables for this scope.");
      }
    }

    private bool CheckOnNull(DbParameter parameter)
    {
      // Both CLR null and DBNull count as missing values.
      return (parameter.Value == null || parameter.Value == DBNull.Value);
    }
  }
}
