/*
 * Sends a setup code and value to the server under function code 5. Write emits whatever
 * base.Write produces and then both numbers as 32-bit integers; the short code is widened first.
 * Read consumes nothing.
 */
namespace Devart.Data.Oracle
{
  internal class ProtocolSetupMessage : OracleMessage
  {
    private short setupCode;
    private int setupValue;
    public ProtocolSetupMessage(short setupCode, int setupValue, OracleNetSession session)
      : base(session)
    {
      this.setupCode = setupCode;
      this.setupValue = setupValue;
      this.SetFunctionCode(5);
    }

    public override void Write()
    {
      base.Write();
      OutputWriter.WriteInt32((int)this.setupCode);
      OutputWriter.WriteInt32(this.setupValue);
    }

    public override void Read()
    {
    }
  }
}
