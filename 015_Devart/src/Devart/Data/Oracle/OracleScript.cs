using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents the Oracle database script ("/" ends PL/SQL blocks). OracleScript.dv.cs holds the
  /// parser-driven form of this class (as OracleScriptReader); it waits for ScriptParser and the
  /// statement classes it runs on.
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.Oracle.Design.OracleScriptDesigner, Devart.Data.Oracle.Design")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleScriptSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public class OracleScript : DbScript
  {
    public OracleScript()
    {
    }

    public OracleScript(string text) : this(text, null)
    {
    }

    public OracleScript(string text, OracleConnection connection)
    {
      ScriptText = text;
      Connection = connection;
    }

    [DefaultValue(null)]
    public OracleConnection Connection
    {
      get { return (OracleConnection)BaseConnection; }
      set { BaseConnection = value; }
    }
  }
}
