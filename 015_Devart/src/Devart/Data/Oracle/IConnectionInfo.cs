using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of a session with the server, whatever the client: the managed direct client
  /// (OracleConnectionCore) or the OCI client. OracleConnection holds one while open.
  /// </summary>
  internal abstract partial class IConnectionInfo
  {
    private readonly System.Collections.Hashtable objects = new System.Collections.Hashtable();
    private ConnectionSettings settings;
    private IConnectionInfo owner;

    public ConnectionSettings Settings
    {
      get { return settings; }
    }

    /// <summary>The session this one was opened for (a proxy session's parent), or null.</summary>
    public IConnectionInfo Owner
    {
      get { return owner; }
    }

    public abstract void Open(ConnectionSettings settings, IConnectionInfo owner);

    /// <summary>Keeps what the open was asked with; the session's Open calls it first.</summary>
    protected void BeginOpen(ConnectionSettings settings, IConnectionInfo owner)
    {
      this.settings = settings;
      this.owner = owner;
    }

    /// <summary>Drops the object types described on this session; the session's Close calls it first.</summary>
    public virtual void Close()
    {
      lock (objects)
      {
        foreach (object value in objects.Values)
          ReleaseObject(value);
        objects.Clear();
      }
    }

    /// <summary>The session's description of an object type, made once per type and session.</summary>
    public object GetOrCreateObject(ObjectTypeInfo typeInfo)
    {
      string key = typeInfo.d();
      lock (objects)
      {
        object value = objects[key];
        if (value == null)
        {
          value = CreateCachedObject(typeInfo);
          objects[key] = value;
        }
        return value;
      }
    }

    protected abstract object CreateCachedObject(ObjectTypeInfo typeInfo);

    internal abstract void ReleaseObject(object value);

    /// <summary>Ends the call now running on the server and clears its state (rollback of the call).</summary>
    public abstract void ResetCall();

    /// <summary>Interrupts a call running on another thread.</summary>
    public abstract void Abort();

    public abstract void ChangePassword(ConnectionSettings settings, string newPassword);

    public abstract BindParameterInfo[] DescribeProcedureArguments(string objectName, int overload, OracleConnection connection);

    public abstract OracleValueConverter CreateCursor(int position, int length, Type type, ObjectTypeInfo typeInfo);

    /// <summary>A converter for values of this type code and charset form (2 national), read as type.</summary>
    public OracleValueConverter CreateConverter(int typeCode, int charsetForm, Type type)
    {
      return CreateCursor(typeCode, charsetForm, type, null);
    }

    public abstract int PacketSize();

    public abstract void SetPacketSize(int value);

    public abstract int CallTimeoutValue();

    public abstract void SetCallTimeout(int value);

    public abstract int StatusCode();

    public abstract void ConnectionTag(int value);

    public abstract bool SupportsBatching();

    public abstract bool IsReadOnly();

    public abstract bool IsClosed();

    /// <summary>Asks the server to stop the call now running on the session.</summary>
    public abstract void Break();

    protected abstract string GetServerVersion();

    /// <summary>The kind of server this session talks to.</summary>
    public abstract OracleServerType ServerType();

    public string ServerVersion()
    {
      return GetServerVersion();
    }

    /// <summary>Runs one statement with its parameters and returns its result.</summary>
    public abstract IResultSource Execute(OracleCommand command, System.Data.CommandBehavior behavior);

    /// <summary>
    /// The session for the settings: the direct client (OracleConnectionCore, made by its
    /// converter for the Unicode setting) for Direct=true, the OCI client otherwise, whose client
    /// library can't be had on this machine.
    /// </summary>
    internal static IConnectionInfo Create(ConnectionSettings settings)
    {
      if (!settings.Direct)
        throw new OracleException(12538, ErrorMessages.GetString("ORA12538"));
      OracleHandleFactory factory = settings.Unicode ? OracleHandleFactory.AlternateInstance() : OracleHandleFactory.DefaultInstance();
      return factory.GetContext();
    }
  }
}
