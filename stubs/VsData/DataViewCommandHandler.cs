// Stands for Visual Studio's DDEX Server Explorer command handling (Microsoft.VisualStudio.Data):
// OLE commands on the nodes of a connection's tree, and the accessor of that tree.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Data
{
  public enum OleCommandTextType
  {
    None,
    Name,
    Status
  }

  public enum OleCommandExecutionOption
  {
    DoDefault,
    PromptUser,
    DoNotPromptUser,
    ShowHelp
  }

  /// <summary>A command by its group and id.</summary>
  public class OleCommand
  {
    public OleCommand(Guid groupGuid, int commandId)
    {
      GroupGuid = groupGuid;
      CommandId = commandId;
    }

    public Guid GroupGuid { get; private set; }
    public int CommandId { get; private set; }
  }

  public class OleCommandStatus
  {
    public bool Supported { get; set; }
    public bool Visible { get; set; }
    public bool Enabled { get; set; }
    public string Text { get; set; }
  }

  /// <summary>The nodes of one connection's tree: each item id holds its object type, name and properties.</summary>
  public class DataViewHierarchyAccessor
  {
    private readonly List<KeyValuePair<string, IDictionary<string, object>>> nodes = new List<KeyValuePair<string, IDictionary<string, object>>>();

    public DataViewHierarchyAccessor(DataConnection connection, IServiceProvider serviceProvider)
    {
      Connection = connection;
      ServiceProvider = serviceProvider;
    }

    public DataConnection Connection { get; private set; }

    public IServiceProvider ServiceProvider { get; private set; }

    /// <summary>Adds a node of the object type with its properties (Name among them); returns its item id.</summary>
    public int AddNode(string objectType, IDictionary<string, object> properties)
    {
      nodes.Add(new KeyValuePair<string, IDictionary<string, object>>(objectType, properties));
      return nodes.Count;
    }

    public string GetObjectType(int itemId) { return nodes[itemId - 1].Key; }

    public string GetNodeName(int itemId) { return (string)GetObjectProperty(itemId, "Name"); }

    public object GetObjectProperty(int itemId, string propertyName)
    {
      object value;
      return nodes[itemId - 1].Value.TryGetValue(propertyName, out value) ? value : null;
    }
  }

  /// <summary>Handles the commands of a connection's nodes; the base supports none of its own.</summary>
  public class DataViewCommandHandler
  {
    public DataViewHierarchyAccessor DataViewHierarchyAccessor { get; set; }

    public virtual OleCommandStatus GetCommandStatus(int[] itemIds, OleCommand command, OleCommandTextType textType, OleCommandStatus status)
    {
      status.Supported = false;
      return status;
    }

    public virtual object ExecuteCommand(int itemId, OleCommand command, OleCommandExecutionOption executionOption, object arguments)
    {
      return null;
    }
  }
}
