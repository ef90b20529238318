using System;
using System.Data.SqlTypes;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An XMLTYPE value. One read from the server keeps its session image (IXmlValue) and takes its
  /// text from there; one made from text gets its image in the session it is first bound to.
  /// </summary>
  public class OracleXml : INullable, IDisposable
  {
    private string text;
    private IXmlValue handle;
    private OracleConnection connection;

    public OracleXml(string text)
    {
      this.text = text;
    }

    internal OracleXml(IXmlValue handle, OracleConnection connection)
    {
      this.handle = handle;
      this.connection = connection;
    }

    public bool IsNull
    {
      get { return text == null && handle == null; }
    }

    /// <summary>The XML text.</summary>
    public string Value
    {
      get
      {
        if (text == null && handle != null)
          text = handle.GetText();
        return text;
      }
    }

    public bool IsFragment
    {
      get { return handle != null ? handle.IsFragment() : d().IsFragment(); }
    }

    public override string ToString()
    {
      return Value;
    }

    /// <summary>Binds the value to a connection; an image of another session is made again in this one.</summary>
    internal void a(OracleConnection connection)
    {
      if (connection != this.connection && handle != null)
      {
        string value = Value;
        handle = null;
        text = value;
      }
      this.connection = connection;
    }

    /// <summary>The session image, made from the text when there is none yet.</summary>
    internal IXmlValue d()
    {
      if (handle == null && text != null)
      {
        IConnectionInfo session = connection.GetInternalConnection();
        handle = session.GetConverter().CreateStringValue(session, text);
      }
      return handle;
    }

    public void Dispose()
    {
      handle = null;
    }
  }

  /// <summary>
  /// A value of the application's own class that stands for an Oracle object or collection: it
  /// gives the provider's object for a connection (UdtSerializer, DbValue).
  /// </summary>
  internal interface ObjectHandleSource
  {
    DbObjectBase a(OracleConnection connection);
  }
}
