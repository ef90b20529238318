/*
 * Creates the objects an Oracle connection works with: connection cores, statements, LOB writers,
 * user-defined type values, XML values, parameter values and raw object values. It also answers
 * type-mapping and Unicode queries. Each instance holds one Unicode flag, and two shared instances
 * are created on demand, one with Unicode off and one with it on. Several factory methods cast the
 * IConnectionInfo argument to OracleConnectionCore, so a context of another type makes them throw
 * InvalidCastException.
 */
using System;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal partial class OracleHandleFactory : OracleValueConverter2
  {
    /// <summary>
    /// Filled on the first call to DefaultInstance and reused after that.
    /// </summary>
    private static OracleHandleFactory defaultInstance;
    /// <summary>
    /// Filled on the first call to AlternateInstance and reused after that.
    /// </summary>
    private static OracleHandleFactory alternateInstance;
    private readonly bool unicode;

    #region Constructors

    public OracleHandleFactory(bool useUnicode,
      bool enabled)
      : base(enabled)
    {
      unicode = useUnicode;
    }

    #endregion

    #region Overrides

    public override void Reset()
    {
    }

    public override IConnectionInfo GetContext()
    {
      // Each call makes a new core that refers back to this factory.
      return new OracleConnectionCore(this);
    }

    public override StringValue CreateStatementHandle(IConnectionInfo connection,
      bool flag)
    {
      return new OracleStatement(connection);
    }

    public override LobStream CreateLobAccessor(IConnectionInfo connection,
      BindFlags flags,
      bool cache)
    {
      return new ByteBufferWriter(connection, flags, cache);
    }

    public override LobStream GetWriter(IConnectionInfo connection)
    {
      return new ByteBufferWriter((OracleConnectionCore) connection, 114);
    }

    public override IObjectInstance CreateUdtValue(IConnectionInfo connection,
      ObjectTypeInfo typeInfo)
    {
      // Only Object, Array and Table type infos are supported; any other type throws
      // InvalidOperationException.
      switch (typeInfo.g())
      {
        case OracleDbType.Object:
          return new ObjectValue(typeInfo);
        case OracleDbType.Array:
          return new ArrayValue(typeInfo);
        case OracleDbType.Table:
          return new TableValue(typeInfo);
        default:
          throw new InvalidOperationException();
      }
    }

    public override IXmlValue CreateStringValue(IConnectionInfo connection,
      string value)
    {
      return new XmlValue(value, (OracleConnectionCore) connection);
    }
    public override AnyDataValue CreateParameter(IConnectionInfo connection,
      OracleDbType dbType,
      object value,
      OracleConnection oracleConnection)
    {
      return new OracleParameterValue((OracleConnectionCore) connection, dbType, value, oracleConnection);
    }

    public override RefValue CreateRawValue(IConnectionInfo connection,
      ObjectTypeInfo typeInfo,
      byte[] data)
    {
      return new OracleUdtValue(data, typeInfo, (OracleConnectionCore) connection);
    }

    public override int MapCharset(int dataType)
    {
      // Codes that are not listed return 0.
      switch (dataType)
      {
        case 2:
        case 6:
          return 22;
        case 12:
        case 156:
          return 7;
        case 187:
          return 12;
        case 188:
        case 232:
          return 14;
        case 189:
          return 5;
        case 190:
          return 11;
        case 112:
        case 113:
          return 516;
        case 114:
        case 115:
          return 516;
        case 102:
        case 116:
          return 2;
        default:
          return 0;
      }
    }

    public override int ElementSize()
    {
      return 9020000;
    }

    public override bool UseUnicode()
    {
      // Set once in the constructor and never changed afterwards.
      return unicode;
    }

    #endregion

    #region Public Methods

    public static OracleHandleFactory DefaultInstance()
    {
      if (defaultInstance != null)
        return defaultInstance;
      // Both shared instances are created with enabled set to true; this one has Unicode off.
      defaultInstance = new OracleHandleFactory(false, true);
      return defaultInstance;
    }

    public static OracleHandleFactory AlternateInstance()
    {
      if (alternateInstance != null)
        return alternateInstance;
      // Differs from the default instance only in having Unicode turned on.
      alternateInstance = new OracleHandleFactory(true, true);
      return alternateInstance;
    }
    #endregion
  }
}
