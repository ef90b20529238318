using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>Designer of a loader: the provider names its tables and creates the loader's columns.</summary>
	public abstract class DbLoaderDesigner : CRComponentDesigner
	{
		/// <summary>Creates the loader's columns from its table.</summary>
		protected abstract void OnCreateColumns(object sender, EventArgs e);

		/// <summary>The tables the loader may load into: the user's own, or every schema's.</summary>
		public abstract ArrayList GetTables(bool allSchemas);
	}

	/// <summary>Designer of a script: its verb opens the provider's script editor on the script.</summary>
	public abstract class DbScriptDesigner : CRComponentDesigner
	{
		public const string EditorVerbCaption = "Script Editor...";

		protected abstract Form CreateForm();

		protected abstract DbToolsProviderHelper DbToolsProviderHelper { get; }

		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb(EditorVerbCaption, new EventHandler(OnScriptEditor)));
		}

		protected virtual void OnScriptEditor(object sender, EventArgs e)
		{
			using (Form form = CreateForm())
			{
				((DbScriptForm)form).Component = (DbScript)Component;
				IUIService ui = (IUIService)GetService(typeof(IUIService));
				PropertyDescriptor text = TypeDescriptor.GetProperties(Component)["ScriptText"];
				string old = ((DbScript)Component).ScriptText;
				if ((ui != null ? ui.ShowDialog(form) : form.ShowDialog()) == DialogResult.OK && ccs != null && old != ((DbScript)Component).ScriptText)
				{
					ccs.OnComponentChanging(Component, text);
					ccs.OnComponentChanged(Component, text, old, ((DbScript)Component).ScriptText);
				}
			}
		}
	}

	/// <summary>
	/// Script editor: the script's text is edited on a copy of the script (CreateScript,
	/// CopyScript), which Execute runs; OK copies it back to the script.
	/// </summary>
	public abstract class DbScriptForm : Form
	{
		protected TextBox edScript;
		protected Button btExecute;
		protected Button btOK;
		protected Button btCancel;
		private DbScript component;
		private DbScript localScript;

		protected DbScriptForm()
		{
			edScript = new TextBox();
			btExecute = new Button();
			btOK = new Button();
			btCancel = new Button();
			SuspendLayout();
			edScript.Multiline = true;
			edScript.ScrollBars = ScrollBars.Both;
			edScript.WordWrap = false;
			edScript.AcceptsReturn = true;
			edScript.AcceptsTab = true;
			edScript.Font = new Font(FontFamily.GenericMonospace, 9F);
			edScript.Location = new Point(8, 8);
			edScript.Size = new Size(488, 256);
			edScript.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btExecute.Text = "Execute";
			btExecute.Location = new Point(8, 272);
			btExecute.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btExecute.Click += delegate { Execute(); };
			btOK.Text = "OK";
			btOK.Location = new Point(336, 272);
			btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btOK.DialogResult = DialogResult.OK;
			btOK.Click += delegate { ApplyChanges(); };
			btCancel.Text = "Cancel";
			btCancel.Location = new Point(416, 272);
			btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btCancel.DialogResult = DialogResult.Cancel;
			CancelButton = btCancel;
			ClientSize = new Size(504, 305);
			Controls.AddRange(new Control[] { edScript, btExecute, btOK, btCancel });
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		protected abstract DbScript CreateScript();

		protected virtual void CopyScript(DbScript oldScript, DbScript newScript)
		{
			newScript.ScriptText = oldScript.ScriptText;
		}

		protected abstract string GetDbToolsProviderGuid();

		protected abstract ConnectionHelperService CreateConnectionHelperService();

		/// <summary>The script being edited.</summary>
		public DbScript Component
		{
			get { return component; }
			set
			{
				component = value;
				localScript = CreateScript();
				CopyScript(value, localScript);
				edScript.Text = localScript.ScriptText;
			}
		}

		/// <summary>Runs the edited text on the script's connection; errors are shown.</summary>
		public void Execute()
		{
			localScript.ScriptText = edScript.Text;
			try
			{
				Cursor = Cursors.WaitCursor;
				localScript.Execute();
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		protected virtual void ApplyChanges()
		{
			localScript.ScriptText = edScript.Text;
			CopyScript(localScript, component);
		}
	}
}
