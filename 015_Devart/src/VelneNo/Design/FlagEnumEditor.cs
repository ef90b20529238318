/*
 * Shows a flag-enum property as a drop-down checked list. EditValue keeps the editor service in a
 * field during a single edit so the dialog can close the drop-down, and afterwards it returns the
 * dialog's value.
 */
using System;
using System.ComponentModel;
using System.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using VelneNo.Design.Dialogs;
using VelneNo.Common;

namespace VelneNo.Design
{
    internal class FlagEnumEditor : UITypeEditor
	{
	    private IWindowsFormsEditorService _editorService;

	    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null || provider == null)
			{
				return value;
			}
		
			_editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			if (_editorService == null)
			{
				return value;
			}
			
			FlagEnumDialog dlg = new FlagEnumDialog(this);
			dlg.SetValue(value);

			// Returns once the drop-down closes; the dialog then holds either the edited value or,
			// after Escape, the original one.
			_editorService.DropDownControl(dlg.GetCheckList());
			
			value = dlg.GetValue2();
			
			dlg.Dispose();

			// Cleared so GetEditorService yields null outside an edit.
			_editorService = null;
			
			return value;
		}
		
		
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}

		public IWindowsFormsEditorService GetEditorService()
		{
			return _editorService;
		}
	}
}
