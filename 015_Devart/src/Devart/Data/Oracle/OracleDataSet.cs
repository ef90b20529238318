using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Runtime.Serialization;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents the in-memory cache of data. 
  /// </summary>
  /// <filterpriority>2</filterpriority>
  [ToolboxItem(typeof(OracleDataSetToolboxItem))]
  [DesignTimeVisible(true)]
  [Designer("Devart.Data.Oracle.Design.OracleDataSetDesigner, Devart.Data.Oracle.Design")]
  [DesignerSerializer( "Devart.Data.Oracle.Design.OracleDataSetSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design" )]
  public class OracleDataSet : DbDataSet
  {
    /// <summary>
    /// Marks a changed connection so the designer writes it even when it is cleared.
    /// </summary>
    private bool innerConnection;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <filterpriority>2</filterpriority>
    public OracleDataSet() : base()
    {
    }

    #endregion

    #region Properties

    private bool ShouldSerializeConnection()
    {
      return innerConnection || Connection != null;
    }

    /// <summary>
    /// Restores a serialized data set; ignoreSchema is passed to the base to decide whether the
    /// stored schema is read.
    /// </summary>
    public OracleDataSet(SerializationInfo info, StreamingContext context, bool ignoreSchema) : base(info, context, ignoreSchema)
    {
    }

    /// <summary>Restores a serialized typed data set derived from this class; the typed set reads its schema itself.</summary>
    protected OracleDataSet(SerializationInfo info, StreamingContext context) : base(info, context, false)
    {
    }
    #endregion

    #region DataSet Overrides
    /// <summary>
    /// Creates a new instance of DataTable.
    /// </summary>
    /// <returns>A new DataTable.</returns>
    /// <filterpriority>2</filterpriority>
    public override DbDataTable CreateTable()
    {
      return new OracleDataTable();
    }
    #endregion
    
    #region Properties

    /// <summary>
    /// The base connection is cast, so it must be an OracleConnection or null.
    /// </summary>
    public new OracleConnection Connection
    {
      get { return (OracleConnection)base.Connection; }
      set { innerConnection = true; base.Connection = value; }
    }

    public DataTableCollection GetTables()
    {
      return Tables;
    }

    public DataRelationCollection GetRelations()
    {
      return Relations;
    }

    #endregion
  }
}
