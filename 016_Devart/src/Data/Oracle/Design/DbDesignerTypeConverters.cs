/*
 * Property editors for data tables: one opens a modal table mapping form and returns its
 * TableMapping, the other turns the RefreshingFields string into the entries shown checked.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.CodeDom;
using Devart.Common.Design;
using Devart.Common;

namespace Devart.Data.Oracle.Design
{
  public class OracleDataTableMapppingEditor : ModalEditor
  {
    protected override System.Windows.Forms.Form CreateForm(Object instance)
    {
      // The designer host comes from the provider's service lookup, and the instance must be a
      // DbDataTable or the cast throws.
      return new TableMappingEditorForm((IDesignerHost)provider.GetService(typeof(IDesignerHost)), (DbDataTable)instance, this);
    }

    protected override Object GetValue()
    {
      // Reads the result from the form that CreateForm built.
      return ((TableMappingEditorForm)form).Component.TableMapping;
    }
  }

  public class OracleDataTableReturningFieldsEditor: DbDataTableRefreshFieldsEditor
  {
    protected override String[] GetUserCheckedItems(Object instance)
    {
      // The split honours quotes, so "A;B" gives A and B but a quoted name containing a semicolon
      // stays whole.
      return OracleNameHelper.SplitBySemicolon(((DbDataTable)instance).RefreshingFields);
    }
  }
}
