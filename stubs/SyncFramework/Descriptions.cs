// Stand-in for Microsoft Sync Framework's scope and table descriptions, creation options, provisioning
// exception and tracer (Microsoft.Synchronization.Data, not served): the members 028/020 call.
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Microsoft.Synchronization.Data
{
  /// <summary>A named set of tables synchronized together.</summary>
  public class DbSyncScopeDescription
  {
    public DbSyncScopeDescription() : this(null) { }

    public DbSyncScopeDescription(string scopeName)
    {
      ScopeName = scopeName;
      Tables = new DbSyncTableDescriptionCollection();
    }

    public string ScopeName { get; set; }
    public string UserComment { get; set; }
    public DbSyncTableDescriptionCollection Tables { get; private set; }
  }

  public class DbSyncTableDescriptionCollection : Collection<DbSyncTableDescription>
  {
    /// <summary>The table of the given global name, or null.</summary>
    public DbSyncTableDescription this[string globalName]
    {
      get
      {
        foreach (DbSyncTableDescription table in this)
          if (table.GlobalName == globalName)
            return table;
        return null;
      }
    }
  }

  /// <summary>One table of a scope: its name in this database, its name across peers and its columns.</summary>
  public class DbSyncTableDescription
  {
    public DbSyncTableDescription() : this(null) { }

    public DbSyncTableDescription(string tableName)
    {
      LocalName = GlobalName = tableName;
      Columns = new DbSyncColumnDescriptionCollection();
    }

    public string LocalName { get; set; }
    public string GlobalName { get; set; }
    public DbSyncColumnDescriptionCollection Columns { get; private set; }
  }

  public class DbSyncColumnDescriptionCollection : Collection<DbSyncColumnDescription>
  {
    /// <summary>The column of the given quoted name ("[name]"), or null.</summary>
    public DbSyncColumnDescription this[string quotedName]
    {
      get
      {
        foreach (DbSyncColumnDescription column in this)
          if ("[" + column.UnquotedName + "]" == quotedName)
            return column;
        return null;
      }
    }
  }

  /// <summary>What provisioning does with an object: leave it, create it, or create it when missing.</summary>
  public enum DbSyncCreationOption
  {
    Skip,
    Create,
    CreateOrUseExisting
  }

  public class DbProvisioningException : Exception
  {
    public DbProvisioningException(string message) : base(message) { }
    public DbProvisioningException(string message, Exception innerException) : base(message, innerException) { }
  }

  /// <summary>Writes provisioning traces to System.Diagnostics.Trace under the "SyncTracer" switch.</summary>
  public static class SyncTracer
  {
    private static readonly TraceSwitch level = new TraceSwitch("SyncTracer", "Sync Framework tracing", "Error");

    public static bool IsInfoEnabled() { return level.TraceInfo; }

    public static void Info(string format, params object[] args) { Info(0, format, args); }

    public static void Info(int indent, string format, params object[] args)
    {
      if (level.TraceInfo)
        Trace.WriteLine(new string(' ', indent * 2) + string.Format(format, args), "Info");
    }

    public static void Error(string format, params object[] args)
    {
      if (level.TraceError)
        Trace.WriteLine(string.Format(format, args), "Error");
    }
  }
}
