// Stands for Visual Studio's DDEX connection properties (Microsoft.VisualStudio.Data and
// .AdoDotNet): the settings of a data connection, parsed from and built into a connection string.
using System;
using System.Data.Common;
using System.Reflection;

namespace Microsoft.VisualStudio.Data
{
  public abstract class DataConnectionProperties
  {
    public abstract object this[string propertyName] { get; set; }

    public virtual string[] GetBasicProperties()
    {
      return new string[0];
    }

    public virtual bool IsComplete
    {
      get { return true; }
    }

    public abstract void Parse(string s);

    /// <summary>The connection string with every property.</summary>
    public abstract string ToFullString();

    /// <summary>The connection string without its password.</summary>
    public abstract string ToDisplayString();
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  /// <summary>
  /// Properties kept in the connection string builder of the provider's DbProviderFactory, so keys
  /// follow the provider's names and synonyms.
  /// </summary>
  public class AdoDotNetConnectionProperties : DataConnectionProperties
  {
    private readonly string providerName;
    private readonly DbConnectionStringBuilder builder;

    public AdoDotNetConnectionProperties(string providerName)
    {
      this.providerName = providerName;
      DbProviderFactory factory = GetProviderFactory(providerName);
      builder = factory.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
    }

    public AdoDotNetConnectionProperties(string providerName, string connectionString)
      : this(providerName)
    {
      Parse(connectionString);
    }

    public string Provider { get { return providerName; } }

    public DbConnectionStringBuilder ConnectionStringBuilder { get { return builder; } }

    public override object this[string propertyName]
    {
      get
      {
        object value;
        return builder.TryGetValue(propertyName, out value) ? value : null;
      }
      set
      {
        if (value == null)
          builder.Remove(propertyName);
        else
          builder[propertyName] = value;
      }
    }

    public override void Parse(string s)
    {
      builder.ConnectionString = s ?? string.Empty;
    }

    public override string ToFullString()
    {
      return builder.ConnectionString;
    }

    public override string ToDisplayString()
    {
      DbConnectionStringBuilder display = new DbConnectionStringBuilder();
      display.ConnectionString = builder.ConnectionString;
      display.Remove("Password");
      display.Remove("PWD");
      return display.ConnectionString;
    }

    /// <summary>
    /// The factory registered under the invariant name, or else the DbProviderFactory of the assembly of
    /// that name (or another loaded one) whose namespace is that name (its static Instance field), or one made of
    /// that namespace's DbConnection and DbConnectionStringBuilder classes.
    /// </summary>
    internal static DbProviderFactory GetProviderFactory(string providerName)
    {
      try
      {
        return DbProviderFactories.GetFactory(providerName);
      }
      catch (Exception)
      {
      }
      try
      {
        Assembly.Load(providerName);
      }
      catch (Exception)
      {
      }
      Type connectionType = null, builderType = null;
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        Type[] types;
        try { types = assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types; }
        foreach (Type type in types)
        {
          if (type == null || type.Namespace != providerName || !type.IsPublic || type.IsAbstract)
            continue;
          if (typeof(DbProviderFactory).IsAssignableFrom(type))
          {
            FieldInfo instance = type.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
            if (instance != null)
              return (DbProviderFactory)instance.GetValue(null);
          }
          else if (typeof(DbConnection).IsAssignableFrom(type))
            connectionType = type;
          else if (typeof(DbConnectionStringBuilder).IsAssignableFrom(type))
            builderType = type;
        }
      }
      if (connectionType == null)
        throw new ArgumentException("The data provider '" + providerName + "' is not registered.");
      return new ReflectedProviderFactory(connectionType, builderType);
    }

    /// <summary>The factory of a provider that has none: its connection and builder classes.</summary>
    private class ReflectedProviderFactory : DbProviderFactory
    {
      private readonly Type connectionType, builderType;

      public ReflectedProviderFactory(Type connectionType, Type builderType)
      {
        this.connectionType = connectionType;
        this.builderType = builderType;
      }

      public override DbConnection CreateConnection()
      {
        return (DbConnection)Activator.CreateInstance(connectionType);
      }

      public override DbConnectionStringBuilder CreateConnectionStringBuilder()
      {
        return builderType == null ? new DbConnectionStringBuilder() : (DbConnectionStringBuilder)Activator.CreateInstance(builderType);
      }
    }
  }
}
