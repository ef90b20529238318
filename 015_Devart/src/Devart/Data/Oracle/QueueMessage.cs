namespace Devart.Data.Oracle
{
  /// <summary>
  /// A message of an Advanced Queuing queue as OracleQueue enqueues and dequeues it: its id, its
  /// properties and one payload (RAW, XMLTYPE or an object type, as the queue table holds).
  /// </summary>
  public class QueueMessage
  {
    private MessageProperties messageProperties = new MessageProperties();

    /// <summary>The id the server gave the message (DBMS_AQ msgid).</summary>
    public RawPayload MessageId { get; set; }

    /// <summary>Its properties; OracleQueue.Enqueue takes the queue's Properties when this is null.</summary>
    public MessageProperties MessageProperties
    {
      get { return messageProperties; }
      set { messageProperties = value; }
    }

    public BinaryValue BinaryPayload { get; set; }

    public OracleXml XmlPayload { get; set; }

    internal ObjectValue ObjectPayload { get; set; }
  }
}
