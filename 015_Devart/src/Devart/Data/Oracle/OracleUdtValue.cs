using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A REF of the direct path: the REF bytes, the type it points to and the session it came
  /// from. The object is fetched by a round trip (UTL_REF.SELECT_OBJECT), as XmlValue fetches text.
  /// </summary>
  internal class OracleUdtValue : RefValue
  {
    private readonly byte[] data;
    private readonly ObjectTypeInfo type;
    private OracleConnectionCore connection;

    public OracleUdtValue(byte[] data, ObjectTypeInfo type, OracleConnectionCore connection)
    {
      this.data = data;
      this.type = type;
      this.connection = connection;
    }

    /// <summary>The REF bytes as a converter stores them beside its buffer.</summary>
    public byte[] c()
    {
      return data;
    }

    public byte[] a()
    {
      return data;
    }

    public IConnectionInfo b()
    {
      return connection;
    }

    public object a(OracleConnection oracleConnection)
    {
      ObjectTypeInfo2 objectType = (ObjectTypeInfo2)connection.GetOrCreateObject(type);
      using (OracleStatement statement = new OracleStatement((IConnectionInfo)connection))
      {
        statement.SetCommandText("BEGIN UTL_REF.SELECT_OBJECT(:1, :2); END;");
        BindParameterInfo[] parameters = new BindParameterInfo[2];
        byte[] buffer = new byte[16];
        Hashtable objects = new Hashtable();
        parameters[0].Name = "1";
        parameters[0].TypeCode = 110;
        parameters[0].TypeInfo = objectType;
        parameters[0].Indicator = 0;
        parameters[0].Offset = 2;
        parameters[0].BufferSize = 4;
        objects[parameters[0].Offset] = data;
        parameters[1].Name = "2";
        parameters[1].TypeCode = 108;
        parameters[1].TypeInfo = objectType;
        parameters[1].Indicator = 6;
        buffer[6] = buffer[7] = 255;
        parameters[1].Offset = 8;
        parameters[1].BufferSize = 4;
        statement.BindParameters(parameters, buffer, objects);
        statement.ExecuteStatement(1, BindModes.None);
        return objectType.CreateSerializer(oracleConnection).Deserialize((byte[])objects[parameters[1].Offset]);
      }
    }

    public void Dispose()
    {
      connection = null;
    }
  }
}
