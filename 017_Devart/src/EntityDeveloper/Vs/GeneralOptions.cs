/*
 * Visual Studio options pages whose content comes from a module. VsDialogPageEx reads
 * FormattingGroupAttribute from its concrete type, loads the module by that GUID, and asks the
 * module to create the page control. When the page is being left, it validates the control; if
 * validation throws, it shows the error and cancels leaving. VsGeneralOptionsPage only supplies
 * the attribute values.
 */
using Devart.Shell;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Devart.Shell.Controls;

namespace Devart.EntityDeveloper.Vs
{
  public class VsDialogPageEx : VsDialogPage
  {
    public VsDialogPageEx()
    {
      // The search includes inherited attributes; a page type without the attribute leaves control
      // unset.
      var attrs = GetType().GetCustomAttributes(typeof(FormattingGroupAttribute), true);
      if (attrs.Length > 0)
      {
        FormattingGroupAttribute attr = (FormattingGroupAttribute)attrs[0];
        IOptionProvider provider = (IOptionProvider)ServiceManager.Modules.LoadModule(new Guid(attr.ModuleId));
        this.control = (BaseOptionsControl)provider.CreateOptionPage(attr.PageId);
      }
    }

    protected override void OnDeactivate(CancelEventArgs e)
    {
      try
      {
        ((BaseOptionsControl)control).ValidateControls();
      }
      catch (Exception ex)
      {
        ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ex);
        e.Cancel = true;
      }
    }
  }

  [Guid("EA1F5BB0-9EC5-486C-80F4-F56D774E3BB0")]
  [FormattingGroup("GeneralOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsGeneralOptionsPage : VsDialogPageEx
  {
  }

}
