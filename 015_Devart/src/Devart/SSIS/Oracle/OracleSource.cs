/*
 * Provides the Oracle form of the source component: it takes its connection helper from
 * ConnectionManagerOptions and reads some SSIS data types with typed reader calls, leaving all
 * other columns to the base class.
 */
using System;
using System.Text;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using System.ComponentModel;
using Devart.Data.Oracle;
using System.Data.Common;
using Devart.SSIS.Common;

using RuntimeWrapper = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Oracle
{
  /// <summary>
  /// Registers the component in the designer as a source adapter, with its display name, icon
  /// resource and UI type.
  /// </summary>
  [
    EditorBrowsable(EditorBrowsableState.Never),
    DtsPipelineComponent(
      DisplayName = "Devart Oracle Source",
      ComponentType = ComponentType.SourceAdapter,
      Description = "Extracts data from the Oracle database.",
      LocalizationType = typeof(OracleSource),
      UITypeName = "Devart.SSIS.Oracle.Design.OracleSourceComponentUI,Devart.SSIS.Oracle.150, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=null",
      IconResource = "Devart.SSIS.Oracle.Images.oraclesource.ico",
      CurrentVersion = 0
    )
  ]
  public class OracleSource : SourceComponentBase
  {
    internal override ComponentBase Helper
    {
      get { return ConnectionManagerOptions.ConnectionHelper; }
    }

    protected override object ReadValue(DbDataReader reader, ColumnInfo column)
    {
      // DT_WSTR uses GetString and DT_GUID uses GetGuid, while DT_DBTIMESTAMPOFFSET needs the
      // Oracle reader's GetDateTimeOffset, so that branch requires the reader to be an
      // OracleDataReader.
      if (column.DtsDataType == RuntimeWrapper.DataType.DT_WSTR)
        return reader.GetString(column.Ordinal);
      else if (column.DtsDataType == RuntimeWrapper.DataType.DT_DBTIMESTAMPOFFSET)
        return ((OracleDataReader)reader).GetDateTimeOffset(column.Ordinal);
      else if (column.DtsDataType == RuntimeWrapper.DataType.DT_GUID)
        return reader.GetGuid(column.Ordinal);
      else // return value of object type
        return base.ReadValue(reader, column);
    }
  }

}
