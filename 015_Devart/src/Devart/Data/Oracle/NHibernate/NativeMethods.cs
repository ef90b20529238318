/*
 * Holds two unrelated internal classes. One is an OracleCommand that copies its row count into
 * every parameter's ArrayLength before executing. The other is a reader that pulls big numbers,
 * ASN.1-style integers and packet type bytes from an SSH packet buffer.
 */
using System;

using Devart.Cryptography;

namespace Devart.Data.Oracle.NHibernate
{
    internal class RowPrefetchCommand : OracleCommand
    {
        public int RowPrefetch
        {
            get { return _rowPrefetch; }
            // Accepts 1 through 65534; the default of 0 leaves the parameters untouched in
            // ExecuteNonQuery.
            set
            {
                if (value < 1 || value >= UInt16.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    _rowPrefetch = value;
                }
            }
        }

        public override int ExecuteNonQuery()
        {
            if (RowPrefetch > 0)
                foreach (OracleParameter parameter in Parameters)
                    parameter.ArrayLength = RowPrefetch;

            return base.ExecuteNonQuery();
        }

        private int _rowPrefetch;
    };
}

namespace Devart.Security.Ssh
{
  internal class SshDataReader : PacketReader
  {

    public SshDataReader(byte[] buffer) : base(buffer)
    {
    }

    /// <summary>
    /// The prefix counts bits, rounded up to whole bytes: 1024 gives 128 bytes and 1025 gives 129.
    /// </summary>
    public BigNumber ReadBigInteger()
    {
      int size = (ReadInt32() + 7) / 8;
      return new BigNumber(Read(size));
    }

    public BigNumber ReadAsn1Integer()
    {
      int size = 0;
      byte val = ReadByte();
      // Tag 2 reads a length byte, where 0x81 or 0x82 means the length follows in one or two
      // bytes, then skips leading zero bytes. Tag 4 skips one byte and returns an empty number,
      // and any other tag returns null.
      if(val == 2){
        val = ReadByte();     
        if(val == 0x81){
          size = ReadByte();
        }
        else if (val == 0x82){
          size = ReadUInt16();
        }
        else{
          size = val;
        }
        while (PeekByte() == 0){
          ReadByte();
          --size;
        }
      }
      else if (val == 4) {
        ReadByte();
        size = 0;
      }
      else
        return null;
      
      return new BigNumber(Read(size));
      
    }

    public BigNumber ReadLengthPrefixed()
    {
      int len = ReadInt32();
      // Returns null when the length is negative or longer than the bytes left in the buffer.
      if (len < 0 || len > GetBuffer().Length - GetPosition())
      {
        return null;
      }
      return new BigNumber(Read(len));
    }

    public override BigNumber ReadRemaining()
    {
        return new BigNumber(ReadToEnd());
    }

    public PacketTypeSsh2 ReadPacketType()
    {
      return (PacketTypeSsh2)ReadByte();
    }
  }
}
