/*
 * Describes Oracle connection settings for the Visual Studio data designer: the provider name, the
 * properties shown as basic, and a completeness check.
 */
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.Oracle.Vs.DDEX
{
  internal class OracleConnectionProperties : AdoDotNetConnectionProperties
  {
    public OracleConnectionProperties()
      : base("Devart.Data.Oracle")
    {
    }

    public OracleConnectionProperties(string connectionString)
      : base("Devart.Data.Oracle", connectionString)
    {
    }

    public override string[] GetBasicProperties()
    {
      return new string[] { "Server", "Sid", "User" };
    }
    public override bool IsComplete
    {
      get
      {
        // Only Server is required. A missing or empty Server makes the settings incomplete, while
        // Sid and User may be blank.
        return (this["Server"] != null && ((string)this["Server"]).Length != 0);
      }
    }
  }
}
