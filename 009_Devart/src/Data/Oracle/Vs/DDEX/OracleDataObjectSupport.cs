using Microsoft.VisualStudio.Data;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>The object types of an Oracle connection, from OracleDataObjectSupport.xml.</summary>
  internal class OracleDataObjectSupport : DataObjectSupport
  {
    internal const string ResourceName = "Devart.Data.Oracle.Vs.DDEX.OracleDataObjectSupport.xml";

    public OracleDataObjectSupport()
      : base(ResourceName, typeof(OracleDataObjectSupport).Assembly)
    {
    }
  }
}
