using System;
using System.Collections;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>An Advanced Queuing message id (RAW(16)), shown as hex text.</summary>
  public class RawPayload
  {
    private readonly byte[] value;

    public RawPayload(byte[] value)
    {
      this.value = value;
    }

    public byte[] Value
    {
      get { return value; }
    }

    public override string ToString()
    {
      if (value == null)
        return null;
      StringBuilder text = new StringBuilder(value.Length * 2);
      foreach (byte b in value)
        text.Append(b.ToString("X2"));
      return text.ToString();
    }

    public override bool Equals(object obj)
    {
      RawPayload other = obj as RawPayload;
      return other != null && ToString() == other.ToString();
    }

    public override int GetHashCode()
    {
      string text = ToString();
      return text == null ? 0 : text.GetHashCode();
    }
  }

  /// <summary>A sender, recipient or subscriber of a queue (SYS.AQ$_AGENT).</summary>
  public class OracleQueueAgent
  {
    public OracleQueueAgent()
    {
    }

    public OracleQueueAgent(string name)
    {
      Name = name;
    }

    public OracleQueueAgent(string name, string address)
    {
      Name = name;
      Address = address;
    }

    public string Name { get; set; }

    public string Address { get; set; }

    public int Protocol { get; set; }

    public override bool Equals(object obj)
    {
      OracleQueueAgent other = obj as OracleQueueAgent;
      return other != null && Name == other.Name && Address == other.Address && Protocol == other.Protocol;
    }

    public override int GetHashCode()
    {
      return (Name == null ? 0 : Name.GetHashCode()) ^ (Address == null ? 0 : Address.GetHashCode()) ^ Protocol;
    }

    public override string ToString()
    {
      return Address == null ? Name : Name + "@" + Address;
    }
  }

  /// <summary>A list of queue agents (recipients, subscribers, listen lists).</summary>
  public class AgentList : CollectionBase
  {
    public int Add(OracleQueueAgent agent)
    {
      return List.Add(agent);
    }

    public OracleQueueAgent GetAgent(int index)
    {
      return (OracleQueueAgent)List[index];
    }

    public OracleQueueAgent this[int index]
    {
      get { return GetAgent(index); }
      set { List[index] = value; }
    }

    public void CopyTo(OracleQueueAgent[] array, int index)
    {
      InnerList.CopyTo(array, index);
    }

    /// <summary>Two lists are equal when they hold equal agents in the same order.</summary>
    public static bool AreEqual(AgentList left, AgentList right)
    {
      if (left == null || right == null)
        return left == right;
      if (left.Count != right.Count)
        return false;
      for (int i = 0; i < left.Count; i++)
        if (!object.Equals(left.GetAgent(i), right.GetAgent(i)))
          return false;
      return true;
    }
  }

  /// <summary>The state of a queued message (MSG_STATE of DBMS_AQ.MESSAGE_PROPERTIES_T).</summary>
  public enum MessageSignature
  {
    Ready = 0,
    Waiting = 1,
    Processed = 2,
    Expired = 3,
  }

  /// <summary>When an enqueue or dequeue takes effect (DBMS_AQ.ON_COMMIT / IMMEDIATE).</summary>
  public enum Visibility
  {
    OnCommit = 2,
    Immediate = 1,
  }

  /// <summary>Persistent or buffered messages (DBMS_AQ.PERSISTENT / BUFFERED).</summary>
  public enum DeliveryMode
  {
    Persistent = 1,
    Buffered = 2,
    PersistentOrBuffered = 3,
  }

  /// <summary>Which message a dequeue takes (DBMS_AQ.FIRST_MESSAGE ...).</summary>
  public enum NavigationMode
  {
    NextMessage = 3,
    NextTransaction = 2,
    FirstMessage = 1,
    FirstMessageMultiGroup = 4,
    NextMessageMultiGroup = 5,
  }

  /// <summary>How a dequeue treats the message (DBMS_AQ.BROWSE, LOCKED, REMOVE, REMOVE_NODATA).</summary>
  public enum DequeueMode
  {
    Browse = 1,
    Locked = 2,
    Remove = 3,
    RemoveNoData = 4,
  }
}
