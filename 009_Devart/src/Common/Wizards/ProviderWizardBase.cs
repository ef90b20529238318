using System;
using System.Collections;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;

using EnvDTE;

using Devart.Common.Design;

namespace Devart.Common.Wizards
{
	/// <summary>
	/// The provider migration wizard: the user picks the client libraries to migrate from, and
	/// the rules object of the provider rewrites every C# and VB file of the project.
	/// </summary>
	internal abstract class ProviderWizardBase
	{
		protected string providerName;
		protected _DTE _applicationObject;
		protected MigrationProvider dir;

		public abstract Hashtable GetProviderDisplayNames();
		public abstract string GetWizardTitle();
		public abstract string GetWelcomeText();
		public abstract string GetWelcomeDescription();
		protected abstract string GetTargetNamespace();
		protected abstract CodeMigratorBase CreateMigrator(MigrationProvider direction);

		/// <summary>
		/// Without a project given, the project selected in the IDE is migrated.
		/// </summary>
		public void ShowWizard(IDesignerHost designerHost, IIdeProject project, string documentName)
		{
			if (project == null)
				VsIdeProject.GetCurrentProject(_applicationObject, out designerHost, out project, out documentName);
			if (project == null)
			{
				MessageBox.Show("Unable to start wizard. No project selected.", GetWizardTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			MigrationProvider direction;
			using (Form form = CreateForm(project, out direction))
			{
				if (form.ShowDialog() != DialogResult.OK)
					return;
				direction = (MigrationProvider)form.Tag;
			}
			if (direction == MigrationProvider.None)
				return;
			int count = MigrateProject(project, direction);
			MessageBox.Show(string.Format("{0} file(s) of {1} migrated to {2}.", count, project.Name, providerName), GetWizardTitle());
		}

		/// <summary>
		/// Rewrites the project's .cs and .vb files and returns how many changed. A project with
		/// changed files gets a reference to the target assembly.
		/// </summary>
		public int MigrateProject(IIdeProject project, MigrationProvider direction)
		{
			CodeMigratorBase migrator = CreateMigrator(direction & dir);
			int count = 0;
			foreach (string file in project.GetFiles())
			{
				string extension = Path.GetExtension(file).ToLowerInvariant();
				if ((extension == ".cs" || extension == ".vb") && migrator.MigrateFile(file))
					count++;
			}
			if (count > 0)
				project.AddReference(GetTargetNamespace());
			return count;
		}

		private Form CreateForm(IIdeProject project, out MigrationProvider direction)
		{
			direction = MigrationProvider.None;
			Form form = new Form();
			form.Text = GetWizardTitle();
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterScreen;
			form.MinimizeBox = form.MaximizeBox = false;
			form.ClientSize = new System.Drawing.Size(440, 260);
			Label welcome = new Label();
			welcome.Text = GetWelcomeText();
			welcome.Font = new System.Drawing.Font(form.Font, System.Drawing.FontStyle.Bold);
			welcome.SetBounds(12, 12, 416, 20);
			Label description = new Label();
			description.Text = GetWelcomeDescription() + Environment.NewLine + "Project: " + project.Name;
			description.SetBounds(12, 36, 416, 60);
			CheckedListBox list = new CheckedListBox();
			list.CheckOnClick = true;
			list.SetBounds(12, 100, 416, 110);
			ArrayList flags = new ArrayList();
			foreach (DictionaryEntry entry in GetProviderDisplayNames())
			{
				flags.Add(entry.Key);
				list.Items.Add(entry.Value, ((MigrationProvider)entry.Key & dir) != 0);
			}
			Button ok = new Button();
			ok.Text = "Migrate";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(272, 224, 75, 24);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(353, 224, 75, 24);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.Controls.AddRange(new Control[] { welcome, description, list, ok, cancel });
			form.FormClosing += delegate
			{
				MigrationProvider chosen = MigrationProvider.None;
				foreach (int index in list.CheckedIndices)
					chosen |= (MigrationProvider)flags[index];
				form.Tag = chosen;
			};
			return form;
		}
	}
}
