using Devart.Common.Vs.DDEX;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>The Server Explorer nodes of an Oracle connection, from OracleDataViewSupport.xml.</summary>
  internal class OracleDataViewSupport : MacroDataViewSupport
  {
    public OracleDataViewSupport()
      : base("Devart.Data.Oracle.Vs.DDEX.OracleDataViewSupport.xml", typeof(OracleDataViewSupport).Assembly, "$Provider$=dotConnect for Oracle")
    {
    }
  }
}
