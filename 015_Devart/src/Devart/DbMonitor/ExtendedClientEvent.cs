/*
 * Client event that appends a detail string after the client fields, so a stream holding it can
 * only be read back through this subclass.
 */
namespace Devart.DbMonitor
{
  internal class ExtendedClientEvent : ClientEvent
  {
    private string detail;

    public ExtendedClientEvent()
      : base()
    {
      // This overwrites the Client source set by the base constructor.
      this.Source = MonitorSource.ExtendedClient;
    }

    public override void Write(MonitorWriter writer)
    {
      base.Write(writer);
      writer.WriteString(this.detail);
    }

    public override void Read(MonitorReader reader)
    {
      base.Read(reader);
      this.detail = reader.ReadString();
    }

    public string Detail
    {
      get => this.detail;
      set => this.detail = value;
    }
  }
}
