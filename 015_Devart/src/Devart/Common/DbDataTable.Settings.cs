using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>The fetch and update settings of DbDataTable that its callers set.</summary>
  public abstract partial class DbDataTable
  {
    private int startRecord;
    private int maxRecords;
    private bool returnProviderSpecificTypes;
    private bool nonBlocking;
    private bool queryRecordCount;
    private string updatingTable = string.Empty;
    private string updatingFields = string.Empty;
    private string updatingKeyFields = string.Empty;
    private string refreshingFields = string.Empty;
    private string name = string.Empty;
    private string caption = string.Empty;

    /// <summary>The component name of the table: its site's name when sited.</summary>
    [Browsable(false)]
    public string Name
    {
      get { return Site != null ? Site.Name : name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>The table's title for display.</summary>
    [DefaultValue("")]
    public string Caption
    {
      get { return caption; }
      set { caption = value ?? string.Empty; }
    }

    /// <summary>
    /// Makes the table's columns from the select's schema before Open reads rows; a table with
    /// columns of its own (a typed table) overrides it to keep them.
    /// </summary>
    protected virtual void CreateColumns()
    {
      if (Columns.Count > 0)
        return;
      DbConnection selectConnection = GetDataAdapter().SelectCommand.Connection;
      bool open = selectConnection != null && selectConnection.State == ConnectionState.Closed;
      if (open)
        selectConnection.Open();
      try
      {
        schemaTable = null;
        ReadSchema(false);
      }
      finally
      {
        if (open)
          selectConnection.Close();
      }
    }

    /// <summary>The first row of the select's result that Open reads, from 0.</summary>
    [DefaultValue(0)]
    public int StartRecord
    {
      get { return startRecord; }
      set { startRecord = value; }
    }

    /// <summary>How many rows Open reads at most; 0 reads all.</summary>
    [DefaultValue(0)]
    public int MaxRecords
    {
      get { return maxRecords; }
      set { maxRecords = value; }
    }

    /// <summary>Whether the columns hold the provider's own types rather than .NET types.</summary>
    [DefaultValue(false)]
    public bool ReturnProviderSpecificTypes
    {
      get { return returnProviderSpecificTypes; }
      set { returnProviderSpecificTypes = value; ResetAdapter(); }
    }

    [DefaultValue(false)]
    public bool NonBlocking
    {
      get { return nonBlocking; }
      set { nonBlocking = value; }
    }

    [DefaultValue(false)]
    public bool QueryRecordCount
    {
      get { return queryRecordCount; }
      set { queryRecordCount = value; }
    }

    /// <summary>The table that the built insert, update and delete commands write; empty for the select's table.</summary>
    [DefaultValue("")]
    public string UpdatingTable
    {
      get { return updatingTable; }
      set { updatingTable = value ?? string.Empty; }
    }

    /// <summary>The fields, separated by ';', that the built commands write.</summary>
    [DefaultValue("")]
    public string UpdatingFields
    {
      get { return updatingFields; }
      set { updatingFields = value ?? string.Empty; ResetAdapter(); }
    }

    /// <summary>The key fields, separated by ';', that the built commands find rows by.</summary>
    [DefaultValue("")]
    public string UpdatingKeyFields
    {
      get { return updatingKeyFields; }
      set { updatingKeyFields = value ?? string.Empty; ResetAdapter(); }
    }

    [DefaultValue("")]
    public string RefreshingFields
    {
      get { return refreshingFields; }
      set { refreshingFields = value ?? string.Empty; ResetAdapter(); }
    }

    /// <summary>Whether the table is open; setting it opens or closes the table.</summary>
    [Browsable(false)]
    [DefaultValue(false)]
    public bool Active
    {
      get { return Opened; }
      set
      {
        if (value == Opened)
          return;
        if (value)
          Open();
        else
          Close();
      }
    }
  }
}
