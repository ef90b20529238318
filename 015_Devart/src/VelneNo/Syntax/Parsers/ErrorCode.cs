/*
 * Names numeric failure codes. The values run from 148 to 165 with no gaps and are set explicitly,
 * so reordering members keeps each number.
 */
namespace VelneNo.Syntax.Parsers
{
  internal enum ErrorCode
  {
    ConnectionLost = 148,
    HandshakeFailed = 149,
    AuthenticationFailed = 150,
    ChannelClosed = 151,
    InvalidMessage = 152,
    UnsupportedVersion = 153,
    ProtocolError = 154,
    ReadFailed = 155,
    WriteFailed = 156,
    KeyExchangeFailed = 157,
    ServerRejected = 158,
    PermissionDenied = 159,
    ResourceBusy = 160,
    InvalidState = 161,
    Cancelled = 162,
    MalformedResponse = 163,
    BufferOverflow = 164,
    UnexpectedEof = 165,
  }
}
