/*
 * Keeps an XMLTYPE value as its serialized object image and converts between image and text on the
 * server. XmlTypeCodec frames the image with LengthPrefixedCodec and trims an extra block from
 * images read on newer protocol versions. An XmlValue built from text runs a PL/SQL block that
 * turns a CLOB into XMLTYPE and keeps the returned image, and ReadClobText runs the reverse block.
 * IsFragment and HasNode fetch the text that way and parse it on the client, so each call is a
 * server round trip.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections;

using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class XmlTypeCodec : LengthPrefixedCodec
  {
    public XmlTypeCodec(OracleConnection aConnection, ObjectTypeInfo2 aType)
      : base(aConnection, aType)
    {
    }

    protected override void WriteObjectBody(object Value)
    {
      byte[] XmlObjectBytes = ((XmlValue)Value).GetValueBytes();
      base.WriteObjectBody(XmlObjectBytes);
    }

    protected override object ReadTyped()
    {
      byte[] XmlObjectBytes = (byte[])base.ReadTyped();
      // With protocol 13 or later and bit 16 of byte 3 set, bytes 5 to 38 are dropped and byte 3
      // is zeroed; a 100-byte image becomes 66 bytes, the first 5 plus bytes 39 to 99. The image
      // must then be at least 39 bytes long.
      if (TypeInfo.ConnectionInfo().NetSession.ProtocolVersion >= 13 && (XmlObjectBytes[3] & 16) != 0)
      {
        byte[] ClearedXmlObjectBytes = new byte[XmlObjectBytes.Length - 34];
        Array.Copy(XmlObjectBytes, 0, ClearedXmlObjectBytes, 0, 5);
        ClearedXmlObjectBytes[3] = 0;
        Array.Copy(XmlObjectBytes, 39, ClearedXmlObjectBytes, 5, XmlObjectBytes.Length - 39);
        XmlObjectBytes = ClearedXmlObjectBytes;
      }

      return new XmlValue(XmlObjectBytes, TypeInfo.ConnectionInfo());
    }
  }

  internal partial class XmlValue : IXmlValue
  {
    private byte[] valueBytes;
    private readonly OracleConnectionCore connection;

    public XmlValue(string text, OracleConnectionCore connection)
    {
      this.connection = connection;
      LoadText(text);
    }

    public XmlValue(byte[] bytes, OracleConnectionCore connection)
    {
      this.connection = connection;
      valueBytes = bytes;
    }

    public void Detach()
    {
    }

    public string ReadClobText()
    {
      ObjectTypeInfo typeName = ObjectTypeInfo.Create("SYS", "XMLTYPE", (IConnectionInfo)connection);
      ObjectTypeInfo2 xmlType = (ObjectTypeInfo2)connection.GetOrCreateObject(typeName);
      using (OracleStatement statement = new OracleStatement((IConnectionInfo)connection))
      {
        statement.SetCommandText("DECLARE XML SYS.XMLTYPE := :1;\nBEGIN :2 := XML.GETCLOBVAL; END;");
        BindParameterInfo[] parameters = new BindParameterInfo[2];
        byte[] buffer = new byte[1024];
        Hashtable objects = new Hashtable();
        int offset = 0;

        // Each bind has a two-byte indicator followed by its data, so the XMLTYPE input has its
        // indicator at 0 and data at 2, and the CLOB output has its indicator at 6 and data at 8.
        parameters[0].Name = "1";
        parameters[0].TypeCode = 108;
        parameters[0].TypeInfo = xmlType;
        parameters[0].Indicator = offset;
        offset += 2;
        parameters[0].Offset = offset;
        parameters[0].BufferSize = 4;
        offset += parameters[0].BufferSize;

        parameters[1].Name = "2";
        parameters[1].TypeCode = 112;
        parameters[1].Indicator = offset;
        buffer[offset] = buffer[offset + 1] = 255;
        offset += 2;
        parameters[1].Offset = offset;
        parameters[1].BufferSize = connection.GetConverter().MapCharset(parameters[1].TypeCode);

        LengthPrefixedCodec codec = new LengthPrefixedCodec(null, xmlType);
        // The object image travels beside the buffer in the objects table, keyed by the
        // parameter's data offset, after LengthPrefixedCodec adds its header.
        objects[parameters[0].Offset] = codec.Serialize(valueBytes);
        statement.BindParameters(parameters, buffer, objects);
        statement.ExecuteStatement(1, BindModes.None);

        // The CLOB result is read from the output parameter's data offset in the same buffer once
        // the statement has run.
        return ByteBufferWriter.ReadFrom(connection, buffer, parameters[1].Offset).ReadString();
      }
    }

    string IXmlValue.GetText()
    {
      return ReadClobText();
    }

    private void LoadText(string text)
    {
      ObjectTypeInfo typeName = ObjectTypeInfo.Create("SYS", "XMLTYPE", (IConnectionInfo)connection);
      ObjectTypeInfo2 xmlType = (ObjectTypeInfo2)connection.GetOrCreateObject(typeName);
      using (OracleStatement statement = new OracleStatement((IConnectionInfo)connection))
      {
        statement.SetCommandText("DECLARE VAL CLOB := :1;\nBEGIN :2 := XMLTYPE(VAL); END;");
        BindParameterInfo[] parameters = new BindParameterInfo[2];
        byte[] buffer = new byte[1024];
        Hashtable objects = new Hashtable();
        int offset = 0;

        parameters[0].Name = "1";
        parameters[0].TypeCode = 112;
        parameters[0].Indicator = offset;
        offset += 2;
        parameters[0].Offset = offset;
        parameters[0].BufferSize = connection.GetConverter().MapCharset(parameters[0].TypeCode);
        offset += parameters[0].BufferSize;

        parameters[1].Name = "2";
        parameters[1].TypeCode = 108;
        parameters[1].TypeInfo = xmlType;
        parameters[1].Indicator = offset;
        buffer[offset] = buffer[offset + 1] = 255;
        offset += 2;
        parameters[1].Offset = offset;
        parameters[1].BufferSize = 4;
        offset += parameters[1].BufferSize;

        LobStream lob = new ByteBufferWriter((IConnectionInfo)connection, BindFlags.Clob, true);
        // Text is encoded as UTF-16 when the converter uses Unicode, else with Encoding.Default,
        // then copied into the buffer at the CLOB's data offset.
        Encoding encoding = connection.GetConverter().UseUnicode() ? Encoding.Unicode : Encoding.Default;
        byte[] textBytes = encoding.GetBytes(text);
        lob.Write(0, textBytes, 0, textBytes.Length);

        ((ByteBufferWriter)lob).WriteTo(buffer, parameters[0].Offset);

        statement.BindParameters(parameters, buffer, objects);
        statement.ExecuteStatement(1, BindModes.None);

        LengthPrefixedCodec codec = new LengthPrefixedCodec(null, xmlType);
        // The statement leaves the output object in the objects table at the XMLTYPE parameter's
        // offset, and Deserialize strips the length header so valueBytes holds only the image.
        valueBytes = (byte[])codec.Deserialize((byte[])objects[parameters[1].Offset]);
      }
    }

    public IConnectionInfo GetConnection()
    {
      return connection;
    }

    IConnectionInfo IXmlValue.GetConnection()
    {
      return GetConnection();
    }

    public byte[] GetValueBytes()
    {
      return valueBytes;
    }

    /// <summary>True when the text is no single-rooted document (XMLTYPE's isFragment).</summary>
    public bool IsFragment()
    {
      try
      {
        // LoadXml throws XmlException for text without a single root element, which is reported as
        // a fragment; any other exception, such as one from the server call, propagates.
        new System.Xml.XmlDocument().LoadXml(ReadClobText());
        return false;
      }
      catch (System.Xml.XmlException)
      {
        return true;
      }
    }

    /// <summary>True when the XPath selects a node of the document (XMLTYPE's existsNode).</summary>
    public bool HasNode(string xpath)
    {
      System.Xml.XmlDocument document = new System.Xml.XmlDocument();
      document.LoadXml(ReadClobText());
      // Fragment text makes LoadXml throw here, and an invalid XPath throws from SelectSingleNode
      // instead of giving false.
      return document.SelectSingleNode(xpath) != null;
    }

    bool IXmlValue.IsFragment()
    {
      return IsFragment();
    }

    bool IXmlValue.HasNode(string xpath)
    {
      return HasNode(xpath);
    }
  }
}
