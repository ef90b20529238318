/*
 * Base monitor event whose wire form is just the 32-bit code. The source is set at construction
 * and is never serialized, so a reader must already have built the matching subclass before it
 * calls Read.
 */
namespace Devart.DbMonitor
{
  internal abstract class MonitorEvent
  {
    private MonitorSource source;
    private int code;

    public MonitorEvent(MonitorSource source) => this.source = source;

    public virtual void Write(MonitorWriter writer) => writer.WriteInt32(this.code);

    public virtual void Read(MonitorReader reader) => this.code = reader.ReadInt32();

    internal MonitorSource Source
    {
      get => this.source;
      set => this.source = value;
    }

    public int Code
    {
      get => this.code;
      set => this.code = value;
    }
  }
}
