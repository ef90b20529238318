using System.Collections.Generic;
using System;

namespace Devart.Data.Oracle
{
  internal sealed class Credentials
  {
    private string userId;
    private System.Security.SecureString password;

    public Credentials(string userId, System.Security.SecureString password)
    {
      if (userId == null)
        throw new ArgumentNullException("userId");

      if (password == null)
        throw new ArgumentNullException("password");

      if (!password.IsReadOnly())
        throw new ArgumentException("Argument 'password' must be read-only.");

      this.userId = userId;
      this.password = password;
    }

    public string UserId { get { return userId; } }
    public System.Security.SecureString Password { get { return password; } }
  }

  /// <summary>One part of a sharding key: its type and its value in the form Add leaves it.</summary>
  internal sealed class ShardingKeyValue
  {
    public ShardingKeyValue(OracleDbType type, object value)
    {
      Type = type;
      Value = value;
    }

    public OracleDbType Type { get; private set; }

    public object Value { get; private set; }
  }

  internal class ShardingKey
  {
    private List<ShardingKeyValue> keyValues;

    public ShardingKey()
    {
      keyValues = new List<ShardingKeyValue>();
    }
    public ShardingKey(OracleDbType oraType, object keyPart)
      : this()
    {
      Add(oraType, keyPart);
    }

    public void Add(OracleDbType oraType, object keyPart)
    {
      if (keyPart == null)
        throw new System.ArgumentNullException("data");
      switch (oraType)
      {
        case OracleDbType.Number:
          OracleNumber v;
          if (keyPart is OracleNumber)
            v = (OracleNumber)keyPart;
          else if (keyPart is string || keyPart is CursorValue)
            v = OracleNumber.BuildFromInvariantString(keyPart is CursorValue ? ((CursorValue)keyPart).Value : (string)keyPart);
          else
            v = new OracleNumber(System.Convert.ToDecimal(keyPart));
          keyPart = v;
          if (v.IsNull)
            throw new System.ArgumentNullException("data");
          break;

        case OracleDbType.Integer:
          if (!(keyPart is int))
          {
            if (keyPart is OracleNumber)
              keyPart = OracleNumber.ToInt32((OracleNumber)keyPart);
            else
              keyPart = System.Convert.ToInt32(keyPart);
          }
          break;

        case OracleDbType.Date:
          OracleDate d;
          if (keyPart is OracleDate)
            d = (OracleDate)keyPart;
          else if (keyPart is OracleTimeStamp)
            d = new OracleDate(((OracleTimeStamp)keyPart).Value);
          else if (keyPart is string)
          {
            System.DateTime dt = System.DateTime.Parse((string)keyPart);
            d = new OracleDate(dt);
          } 
          else 
          {
            System.DateTime dt = System.Convert.ToDateTime(keyPart);
            d = new OracleDate(dt);
          }
          keyPart = d;

          if (d.IsNull)
            throw new System.ArgumentNullException("data");
          break;

        case OracleDbType.TimeStamp:
          OracleTimeStamp ts;
          if (keyPart is OracleTimeStamp)
            ts = (OracleTimeStamp)keyPart;
          else
          {
            System.DateTime dt = System.Convert.ToDateTime(keyPart);
            ts = new OracleTimeStamp(dt);
            keyPart = ts;
          }

          if (ts.IsNull)
            throw new System.ArgumentNullException("data");
          break;

        case OracleDbType.VarChar:
          CursorValue os;
          string s;
          if (keyPart is CursorValue)
          {
            os = (CursorValue)keyPart;
            s = os.Value;
            keyPart = s;
          }
          else
            s = (string)keyPart;

          if (s == null)
            throw new System.ArgumentNullException("data");

          if (s.Length == 0)
            throw new System.ArgumentException("The argument 'data' cannot be an empty string.");
          break;

        case OracleDbType.Raw:
          BinaryValue b;
          byte[] bytes;
          if (keyPart is BinaryValue)
          {
            b = (BinaryValue)keyPart;
            bytes = b.Value;
            keyPart = bytes;
          }
          else
            bytes = (byte[])keyPart;

          if (bytes == null)
            throw new System.ArgumentNullException("data");

          if (bytes.Length == 0)
            throw new System.ArgumentException("The argument 'data' cannot be an empty array.");
          break;

        default:
          throw new System.ArgumentOutOfRangeException("oracleDbType", string.Format("OracleDbType '{0}' is not supported for sharding key. Only Number, Integer, Date, TimeStamp, VarChar, Raw data types are accepted.", oraType));
      }
      keyValues.Add(new ShardingKeyValue(oraType, keyPart));
    }

    internal List<ShardingKeyValue> KeyValues
    {
      get
      {
        return keyValues;
      }
    }

    internal bool IsEmpty
    {
      get
      {
        return keyValues.Count == 0;
      }
    }
  }
}
