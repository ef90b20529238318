/*
 * Decides which refreshing fields appear checked in the command builder fields editor. The
 * abstract base routes GetCheckedItems to GetUserCheckedItems, and the Oracle subclass answers by
 * splitting the builder's RefreshingFields on semicolons outside quotes.
 */
using System;
using Devart.Data.Oracle;
using Devart.Common;
using Devart.Common.Design;
using System.Windows.Forms;

namespace Devart.Data.Oracle.Design
{
  public class OracleCommandBuilderRefreshingFieldsEditor : CommandBuilderRefreshingFieldsEditor
  {
    protected override String[] GetUserCheckedItems(Object instance)
    {
      return OracleNameHelper.SplitBySemicolon(((DbCommandBuilder)instance).RefreshingFields);
    }
  }
}

namespace Devart.Common.Design
{
  /// <summary>A command builder's refreshing fields (read back after insert), the ones the user checked.</summary>
  public abstract class CommandBuilderRefreshingFieldsEditor : CommandBuilderFieldsEditor
  {
    /// <summary>
    /// Subclasses parse the provider-specific field list of the edited instance.
    /// </summary>
    protected abstract string[] GetUserCheckedItems(object instance);

    protected override string[] GetCheckedItems(object instance)
    {
      return GetUserCheckedItems(instance);
    }
  }
}
