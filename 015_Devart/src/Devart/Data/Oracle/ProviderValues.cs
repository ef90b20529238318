using System;
using System.Data.SqlTypes;

namespace Devart.Data.Oracle
{
  /// <summary>A character value of the provider (VARCHAR2, CHAR and their national forms); null when made from null.</summary>
  public struct OracleString : INullable
  {
    private readonly string value;

    public OracleString(string value)
    {
      this.value = value;
    }

    public bool IsNull
    {
      get { return value == null; }
    }

    public string Value
    {
      get
      {
        if (value == null)
          throw new SqlNullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return value;
    }
  }

  /// <summary>A binary value of the provider (RAW, LONG RAW, queue and pipe payloads); null when made from null.</summary>
  public struct BinaryValue : INullable
  {
    private readonly byte[] value;

    public BinaryValue(byte[] value)
    {
      this.value = value;
    }

    public bool IsNull
    {
      get { return value == null; }
    }

    public byte[] Value
    {
      get
      {
        if (value == null)
          throw new SqlNullValueException();
        return value;
      }
    }

    public int Length
    {
      get { return Value.Length; }
    }
  }
}
