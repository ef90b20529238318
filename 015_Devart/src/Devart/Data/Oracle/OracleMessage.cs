using System.Threading;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A TTC message on the session's data packets. Write puts the message code (cwg) and the
  /// subclass then its body; Read takes the code back, and the subclass then the body. The output
  /// goes out with the packet when the session next reads.
  /// </summary>
  internal class OracleResponse
  {
    private readonly OracleNetSession session;
    protected byte cwg;

    public OracleResponse(OracleNetSession session)
    {
      this.session = session;
    }

    protected OracleNetSession ProtocolInfo
    {
      get { return session; }
    }

    protected PacketReader InputReader
    {
      get { return session.CommandContext.CipherState; }
    }

    protected PacketWriter OutputWriter
    {
      get { return session.CommandContext.CipherWriter; }
    }

    public virtual void Write()
    {
      OutputWriter.WriteByte(cwg);
    }

    public virtual void Read()
    {
      cwg = InputReader.ReadByte();
    }
  }

  /// <summary>
  /// A function call (message code 3): the function code and a sequence number, then the
  /// subclass's arguments. The plain reply is status messages (code 4) up to the end-of-call code 9.
  /// </summary>
  internal class OracleMessage : OracleResponse
  {
    private static int lastSequence;
    private byte functionCode;

    public OracleMessage(OracleNetSession session) : base(session)
    {
      cwg = 3;
    }

    public void SetFunctionCode(int code)
    {
      functionCode = (byte)code;
    }

    public override void Write()
    {
      base.Write();
      OutputWriter.WriteByte(functionCode);
      OutputWriter.WriteByte((byte)Interlocked.Increment(ref lastSequence));
    }

    public override void Read()
    {
      while (true)
      {
        switch (ProtocolInfo.CommandContext.PeekByte())
        {
          case 4:
            new ServerResponse(ProtocolInfo).Read();
            break;
          case 9:
            InputReader.ReadByte();
            return;
          default:
            throw new OracleException(3115, ErrorMessages.GetString("NetUnsupportedDataType"));
        }
      }
    }
  }
}
