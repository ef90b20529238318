/*
 * Abstract base for connection-bound converters: subclasses supply factories that create statement
 * handles, LOB streams, object instances, XML, parameter and ref values for a given
 * IConnectionInfo, plus the charset mapping, element size and UseUnicode flag. The base derives
 * every encoding choice from UseUnicode and the overridable IsUtf8Mode. It also holds a national
 * flag fixed at construction and a mutable enabled flag. OracleEventArgs carries two values to
 * event handlers.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Text;
#pragma warning disable 1591, 1592

namespace Devart.Data.Oracle
{
  internal abstract class OracleValueConverter2
  {
    /// <summary>
    /// Set once by the constructor and only read through IsNational.
    /// </summary>
    private readonly bool isNational;

    public abstract void Reset();

    public abstract IConnectionInfo GetContext();

    public abstract StringValue CreateStatementHandle(IConnectionInfo connection, bool flag);

    public abstract LobStream CreateLobAccessor(IConnectionInfo connection, BindFlags flags, bool flag);

    public abstract LobStream GetWriter(IConnectionInfo connection);

    public abstract IObjectInstance CreateUdtValue(IConnectionInfo connection, ObjectTypeInfo typeInfo);

    public abstract IXmlValue CreateStringValue(IConnectionInfo connection, string name);

    public abstract AnyDataValue CreateParameter(IConnectionInfo connection, OracleDbType dbType, object value, OracleConnection oracleConnection);

    public abstract RefValue CreateRawValue(IConnectionInfo connection, ObjectTypeInfo typeInfo, byte[] data);

    public abstract int MapCharset(int charsetId);

    [SpecialName]
    public abstract int ElementSize();

    [SpecialName]
    public abstract bool UseUnicode();

    [SpecialName]
    public bool IsNational()
    {
      return this.isNational;
    }

    protected OracleValueConverter2(bool national)
    {
      this.isNational = national;
    }

    [SpecialName]
    public Encoding GetEncoding()
    {
      // Without Unicode, CharsetMapper's default wins even in UTF-8 mode; with it,
      // GetDefaultEncoding picks UTF-8 or UTF-16.
      if (this.UseUnicode())
        return this.GetDefaultEncoding();
      return CharsetMapper.GetDefaultEncoding();
    }

    [SpecialName]
    public Encoding GetUtf8Encoding()
    {
      if (this.UseUnicode())
        return Encoding.UTF8;
      return CharsetMapper.GetDefaultEncoding();
    }

    [SpecialName]
    public Encoding GetUnicodeEncoding()
    {
      if (this.UseUnicode())
        return Encoding.Unicode;
      return CharsetMapper.GetDefaultEncoding();
    }

    [SpecialName]
    public Encoding GetDefaultEncoding()
    {
      // The base IsUtf8Mode returns false, so unless a subclass overrides it this yields
      // Encoding.Unicode (UTF-16).
      if (this.IsUtf8Mode())
        return Encoding.UTF8;
      return Encoding.Unicode;
    }

    [SpecialName]
    public bool UsesUtf16Only()
    {
      // UsesUtf16Only and UsesUtf8 are never both true, and both are false without Unicode; e.g.
      // UseUnicode true and IsUtf8Mode false give true here and false in UsesUtf8.
      if (this.UseUnicode())
        return !this.IsUtf8Mode();
      return false;
    }

    [SpecialName]
    public bool UsesUtf8()
    {
      if (this.UseUnicode())
        return this.IsUtf8Mode();
      return false;
    }

    [SpecialName]
    public virtual bool IsUtf8Mode()
    {
      return false;
    }

    public virtual int GetCharsetId(IConnectionInfo connection)
    {
      // Charset lookup goes through the shared CharsetRegistry instance unless overridden.
      return CharsetRegistry.Instance().GetCharsetId(connection);
    }

    /// <summary>
    /// Empty hook for subclasses to react to a reset.
    /// </summary>
    public virtual void OnReset(IConnectionInfo connection)
    {
    }

    /// <summary>
    /// Starts true and changes only through SetEnabled.
    /// </summary>
    private bool enabled = true;

    [SpecialName]
    public bool IsEnabled()
    {
      return this.enabled;
    }

    [SpecialName]
    public void SetEnabled(bool value)
    {
      this.enabled = value;
    }
  }

  internal class OracleEventArgs : EventArgs
  {
    private RawPayload session;
    private MessageProperties transaction;

    internal OracleEventArgs(RawPayload session, MessageProperties transaction)
    {
      // Both references are stored as given, with no null checks.
      this.session = session;
      this.transaction = transaction;
    }

    [SpecialName]
    public RawPayload Session()
    {
      return this.session;
    }

    [SpecialName]
    public MessageProperties Transaction()
    {
      return this.transaction;
    }
  }
}
