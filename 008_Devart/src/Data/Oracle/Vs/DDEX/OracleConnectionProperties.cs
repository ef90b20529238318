/*
 * Supplies Visual Studio connection properties tied to the "Devart.Data.Oracle" provider, listing
 * Server, Sid and User as the basic properties.
 */
namespace Devart.Data.Oracle.Vs.DDEX
{
  class OracleConnectionProperties : Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetConnectionProperties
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
      string[] properties = { "Server", "Sid", "User" };
      return properties;
    }

    public override bool IsComplete
    {
      get
      {
        // Only Server decides completeness: null or "" gives false, while empty Sid or User still
        // counts as complete.
        if (this["Server"] == null ||
            ((string)this["Server"]).Length == 0)
          return false;
        return true;
      }
    }
  }
}
