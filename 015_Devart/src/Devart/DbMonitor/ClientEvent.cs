/*
 * Client-side monitor event. After the base event's code, it serializes the event type as a 32-bit
 * integer and then the client name. Timestamp and Sequence are kept in memory only: this Write and
 * Read do not emit or restore them. Read must take the fields in exactly the order Write emitted
 * them.
 */
using System;

namespace Devart.DbMonitor
{
  internal class ClientEvent : MonitorEvent
  {
    private MonitorClientEventType eventType;
    private string clientName;
    private DateTime timestamp;
    private int sequence;

    public ClientEvent()
      : base(MonitorSource.Client)
    {
    }

    public override void Write(MonitorWriter writer)
    {
      base.Write(writer);
      writer.WriteInt32((int) this.EventType);
      writer.WriteString(this.ClientName);
    }

    public override void Read(MonitorReader reader)
    {
      base.Read(reader);
      // The int written above is cast back as is, so a value with no named enum member still
      // becomes an EventType.
      this.EventType = (MonitorClientEventType) reader.ReadInt32();
      this.ClientName = reader.ReadString();
    }

    internal MonitorClientEventType EventType
    {
      get => this.eventType;
      set => this.eventType = value;
    }

    public string ClientName
    {
      get => this.clientName;
      set => this.clientName = value;
    }

    public DateTime Timestamp
    {
      get => this.timestamp;
      set => this.timestamp = value;
    }

    public int Sequence
    {
      get => this.sequence;
      set => this.sequence = value;
    }
  }
}
