using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The provider-neutral part of a command: text, type, timeout, connection, transaction and the
  /// designer flags. Reset drops what a provider prepared for the current text and parameters.
  /// </summary>
  public abstract class DbCommandBase : DbCommand
  {
    private string commandText = string.Empty;
    // No limit unless set (as the connection string's Default Command Timeout, 0): the alerter and pipe wait up to a day.
    private int commandTimeout;
    private CommandType commandType = CommandType.Text;
    private bool designTimeVisible = true;
    private UpdateRowSource updatedRowSource = UpdateRowSource.Both;
    private DbConnection connection;
    private DbTransaction transaction;
    private object owner;
    private string name = string.Empty;

    [DefaultValue("")]
    public override string CommandText
    {
      get { return commandText; }
      set
      {
        if (commandText != value)
        {
          commandText = value ?? string.Empty;
          Reset();
        }
      }
    }

    [DefaultValue(0)]
    public override int CommandTimeout
    {
      get { return commandTimeout; }
      set { commandTimeout = value; }
    }

    [DefaultValue(CommandType.Text)]
    public override CommandType CommandType
    {
      get { return commandType; }
      set
      {
        if (commandType != value)
        {
          commandType = value;
          Reset();
        }
      }
    }

    public override bool DesignTimeVisible
    {
      get { return designTimeVisible; }
      set { designTimeVisible = value; }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

    /// <summary>The component's name: its site name when sited, else the name given here.</summary>
    [Browsable(false)]
    [DefaultValue("")]
    public string Name
    {
      get { return Site != null ? Site.Name : name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>
    /// The form or control the command belongs to. Outside the designer a command with an owner
    /// is listed in GlobalComponentsCache under "OwnerName.CommandName".
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public object Owner
    {
      get { return owner; }
      set
      {
        if (owner != null && !DesignMode)
          GlobalComponentsCache.Remove(this);
        owner = value;
        if (owner != null && !DesignMode)
          GlobalComponentsCache.Add(this);
      }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set
      {
        if (connection != value)
        {
          connection = value;
          Reset();
        }
      }
    }

    protected override DbTransaction DbTransaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    /// <summary>Drops what was prepared for the current text, type and parameters.</summary>
    protected internal virtual void Reset()
    {
    }
  }
}
