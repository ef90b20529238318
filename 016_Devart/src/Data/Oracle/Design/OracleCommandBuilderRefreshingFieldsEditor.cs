using System;
using Devart.Data.Oracle;
using Devart.Common;
using Devart.Common.Design;
using System.Windows.Forms;

namespace Devart.Data.Oracle.Design
{
  public class OracleCommandBuilderRefreshingFieldsEditor : CommandBuilderRefreshingFieldsEditor
  {
    /// <summary>
    /// Refreshing fields are stored as one semicolon-separated string; quoted names keep their
    /// semicolons.
    /// </summary>
    protected override String[] GetUserCheckedItems(Object instance)
    {
      return OracleNameHelper.SplitBySemicolon(((DbCommandBuilder)instance).RefreshingFields);
    }
  }
}
