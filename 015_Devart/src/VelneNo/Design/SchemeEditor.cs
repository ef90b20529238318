/*
 * Lets a property grid edit a SyntaxScheme value through a modal SchemeDialog. GetEditStyle asks
 * for the modal style when there is an instance, and EditValue loads the scheme into the dialog,
 * shows the dialog through the editor service, and returns the saved scheme only on OK.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using VelneNo.Design.Dialogs;
using VelneNo.Syntax;

namespace VelneNo.Design;

internal class SchemeEditor : UITypeEditor
{
	/// <summary>
	/// Set only while EditValue runs, and reset to null on each exit path that obtained it.
	/// </summary>
	private IWindowsFormsEditorService m_objEditorService;

	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		if (context != null && context.Instance != null && provider != null)
		{
			this.m_objEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (this.m_objEditorService != null)
			{
				SchemeDialog dialog = new SchemeDialog(this);
				try
				{
					// A value that is not a SyntaxScheme makes this cast throw, which lands in the
					// catch, and the catch returns the value unchanged.
					dialog.LoadScheme((SyntaxScheme)value);
				}
				catch
				{
					MessageBox.Show("Not implemented: Error loading scheme");
					dialog.Dispose();
					this.m_objEditorService = null;
					return value;
				}
				DialogResult dialogResult = this.m_objEditorService.ShowDialog(dialog);
				if (dialogResult == DialogResult.OK)
				{
					value = dialog.SaveScheme();
				}
				dialog.Dispose();
				this.m_objEditorService = null;
			}
		}
		return value;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context != null && context.Instance != null)
		{
			return UITypeEditorEditStyle.Modal;
		}
		return base.GetEditStyle(context);
	}
}
