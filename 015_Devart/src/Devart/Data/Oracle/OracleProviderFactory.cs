/*
 * Builds the Oracle provider's objects through the ADO.NET DbProviderFactory contract, so generic
 * code can get commands, connections, adapters, parameters, connection string builders, command
 * builders and data source enumerators without naming the concrete classes. Most factory methods
 * just construct a new object. Connection creation calls two other singletons first, and command
 * builders come back with their quoting flag set. Through IServiceProvider it also finds an entity
 * services object by reflection, choosing candidate assemblies from the runtime version and the
 * entry assembly's references. It caches that object in a static field so later requests skip the
 * search.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Reflection;
using Devart.Common;

namespace Devart.Data.Oracle
{
  public class OracleProviderFactory : DbProviderFactory, IServiceProvider
  {
    /// <summary>
    /// Holds the entity services object once GetService has found or created it. Because the field
    /// is static, one object serves every factory instance and every later call.
    /// </summary>
    private static object _esInstance = null;

    /// <summary>
    /// Shared instance. The public constructor still allows separate instances, and they all share
    /// the cached entity services object.
    /// </summary>
    public static readonly OracleProviderFactory Instance = new OracleProviderFactory();

    public OracleProviderFactory()
    {
    }

    public override DbCommand CreateCommand()
    {
      return new OracleCommand();
    }

    public override DbConnection CreateConnection()
    {
      // Both calls run before the connection is constructed, so anything they throw stops
      // CreateConnection before a connection is returned.
      OracleMessageProvider.Instance();
      LicenseRegistry.GetInstance().Validate(LicenseManager.CurrentContext, typeof(OracleConnection), true);
      return new OracleConnection();
    }

    public override DbDataAdapter CreateDataAdapter()
    {
      return new OracleDataAdapter();
    }

    public override DbParameter CreateParameter()
    {
      return new OracleParameter();
    }

    public override bool CanCreateDataSourceEnumerator
    {
      get { return false; }
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new OracleConnectionStringBuilder();
    }

    public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
    {
      OracleCommandBuilder builder = new OracleCommandBuilder();
      // Callers get a builder whose SetQuoteIdentifiers flag is already set to true.
      builder.SetQuoteIdentifiers(true);
      return builder;
    }

    public override DbDataSourceEnumerator CreateDataSourceEnumerator()
    {
      return new OracleDataSourceEnumerator();
    }

    /// <summary>
    /// The requested service type is never examined. Every call returns the same cached object, or
    /// builds it on first use and throws InvalidOperationException when no assembly, type or
    /// instance can be found.
    /// </summary>
    object IServiceProvider.GetService(Type service)
    {
      if (_esInstance != null)
        return _esInstance;

      string[] entityAsm = null;
      // Candidate lists: on runtime major version 4 or later, {"EF4"} if the entry assembly
      // references the EF4 entity assembly, otherwise {"EF5", "EF4"}. On earlier runtimes the list
      // is {"EF1"}.
      if (Environment.Version.Major >= 4)
      {
        try
        {
          // Any exception in this scan, including a missing entry assembly, is swallowed and
          // leaves the list null. A null list selects the two-element default below.
          foreach (AssemblyName assemblyName in Assembly.GetEntryAssembly().GetReferencedAssemblies())
          {
            if (assemblyName.Name == "Devart.Data.Oracle.Entity.EF4")
            {
              entityAsm = new string[] { "EF4" };
              break;
            }
          }
        }
        catch
        {
        }

        if (entityAsm == null)
          entityAsm = new string[] { "EF5", "EF4" };
      }
      else
        entityAsm = new string[] { "EF1" };

      string staticName = "OracleEntityProviderServices";
      string assemblyName_ = "Devart.Data.Oracle.Entity." + staticName;
      string assemblyFormatString = "Devart.Data.Oracle.Entity.{0}, Version=10.0.0.0, Culture=neutral, PublicKeyToken=09af7300eec23701";

      Type factoryType = null;
      // The first attempt resolves the type by assembly-qualified name for each candidate in order
      // and stops at the first hit, so with {"EF5", "EF4"} the EF5 assembly wins when both
      // resolve. Passing false makes a miss return null instead of throwing.
      for (int i = 0; i < entityAsm.Length; i++)
      {
        factoryType = Type.GetType(assemblyName_ + ", " + string.Format(assemblyFormatString, entityAsm[i]), false);
        if (factoryType != null)
          break;
      }

      if (factoryType == null)
      {
        Assembly asm = null;
        string asmName = null;
        for (int i = 0; i < entityAsm.Length; i++)
        {
          asmName = string.Format(assemblyFormatString, entityAsm[i]);
          asm = Assembly.Load(asmName);
          if (asm != null)
            break;
        }
        if (asm == null)
          throw new InvalidOperationException(string.Format("OracleEntityProviderServices initialization failed: Could not load assembly '{0}'.", asmName));
        // If the type is not found under its full namespace-qualified name, any type in the
        // assembly whose simple name matches is accepted.
        factoryType = asm.GetType(assemblyName_);
        if (factoryType == null)
        {
          foreach (Type t in asm.GetTypes())
          {
            if (t.Name == staticName)
            {
              factoryType = t;
              break;
            }
          }
          if (factoryType == null)
            throw new InvalidOperationException(string.Format("OracleEntityProviderServices initialization failed: Could not load type '{0}' from assembly '{1}'.", assemblyName_, asmName));
        }
      }

      // A public static Instance field is used first. If it holds null, a new object is made
      // through the type's public parameterless constructor.
      FieldInfo instanceField = factoryType.GetField("Instance", BindingFlags.Static | BindingFlags.Public);
      if (instanceField == null)
        throw new InvalidOperationException("OracleEntityProviderServices initialization failed: Could not load entity service instance.");

      _esInstance = instanceField.GetValue(null);
      if (_esInstance == null)
        _esInstance = Activator.CreateInstance(factoryType);

      if (_esInstance == null)
        throw new InvalidOperationException("OracleEntityProviderServices initialization failed: Could not create an instance of entity service.");

      return _esInstance;
    }
  }
}
