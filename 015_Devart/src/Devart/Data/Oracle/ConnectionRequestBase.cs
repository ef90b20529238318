/*
 * Keeps the values that connection request messages built on OracleMessage share: the data source
 * and user name with surrounding whitespace trimmed, the connect mode, a keep-alive flag and the
 * last info message recorded for the request. Subclasses read the stored values through the
 * protected getters. Outside code can switch keepAlive, which starts true, and store or fetch an
 * info message through the public accessors.
 */
using System;

namespace Devart.Data.Oracle
{
  internal abstract class ConnectionRequestBase : OracleMessage
  {
    private OracleConnectMode connectMode;
    private string dataSource;
    protected string userName;
    private bool keepAlive;
    protected byte[] sessionKey;
    private OracleInfoMessageEventArgs lastInfoMessage;
    /// <summary>
    /// dataSource and userName must be non-null because both are trimmed here; the protected
    /// getters then return the trimmed text.
    /// </summary>
    public ConnectionRequestBase(string dataSource, string userName, OracleConnectMode connectMode, OracleNetSession session)
      : base(session)
    {
      this.keepAlive = true;
      this.dataSource = dataSource.Trim();
      this.userName = userName.Trim();
      this.connectMode = connectMode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected OracleConnectMode GetConnectMode()
    {
      return this.connectMode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected string GetDataSource()
    {
      return this.dataSource;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected string GetUserName()
    {
      return this.userName;
    }

    /// <summary>
    /// Removes one pair of double quotes only when the value both starts and ends with one. For
    /// example, "scott" in quotes becomes scott, while a value with only a leading quote comes back
    /// unchanged. An empty string is returned as is.
    /// </summary>
    protected string TrimQuotes(string value)
    {
      if (value.Length == 0)
        return value;
      int index = value.Length - 1;
      if ((int)value[0] == 34 && (int)value[index] == 34)
      {
        value = value.Remove(index, 1);
        value = value.Remove(0, 1);
        return value;
      }
      return value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetKeepAlive()
    {
      return this.keepAlive;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetKeepAlive(bool value)
    {
      this.keepAlive = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public OracleInfoMessageEventArgs GetLastInfoMessage()
    {
      return this.lastInfoMessage;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetLastInfoMessage(OracleInfoMessageEventArgs value)
    {
      this.lastInfoMessage = value;
    }
  }
}
