/*
 * Carries a server information message to event handlers. The text, numeric code and source are
 * fixed at construction, which only this assembly can do. An error collection can be attached
 * later through the internal setter, and until then Errors returns null.
 */
using System;

namespace Devart.Data.Oracle
{
  public class OracleInfoMessageEventArgs : EventArgs
  {
    private string message;
    private int code;
    private string source;
    private OracleErrorCollection errors;
    internal OracleInfoMessageEventArgs(string message, int code, string source)
    {
      this.message = message;
      this.code = code;
      this.source = source;
    }

    public string Message
    {
      get
      {
        return this.message;
      }
    }

    public int Code
    {
      get
      {
        return this.code;
      }
    }

    public string Source
    {
      get
      {
        return this.source;
      }
    }

    internal void SetErrorCollection(OracleErrorCollection errors)
    {
      this.errors = errors;
    }

    public OracleErrorCollection Errors
    {
      get
      {
        return this.errors;
      }
    }
  }
}
