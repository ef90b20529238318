using System;

namespace Devart.Data.Oracle
{
  /// <summary>The kind of a temporary LOB (the OCI temporary-LOB type codes; NClob is a CLOB of the national character set).</summary>
  internal enum BindFlags : byte
  {
    Blob = 1,
    Clob = 2,
    NClob = 3,
  }

  /// <summary>An XMLTYPE value held by a session: its text comes from the server.</summary>
  internal interface IXmlValue
  {
    string GetText();
    IConnectionInfo GetConnection();
    bool IsFragment();
    bool HasNode(string xpath);
  }

  /// <summary>A REF value held by a session.</summary>
  internal interface RefValue : IDisposable
  {
    /// <summary>The REF's bytes.</summary>
    byte[] a();

    /// <summary>The session the REF was read in.</summary>
    IConnectionInfo b();

    /// <summary>The object the REF points to.</summary>
    object a(OracleConnection connection);
  }

  /// <summary>A session's description of an object type (ObjectTypeInfo2): the described type.</summary>
  internal interface ITypeDescriptor
  {
    ObjectTypeInfo Descriptor();
  }
}
