using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Devart.Common.Design;

namespace Devart.Data.Oracle.Addin
{
/// <summary>
/// The add-in's About box: the product, the version of its provider assembly, and the assemblies
/// of the product that the IDE loads, each with its version and location.
/// </summary>
internal class OracleProvidersForm : Form
{
	private readonly Label lbProduct = new Label();
	private readonly ListView lvAssemblies = new ListView();
	private readonly Button btOk = new Button();
	private IIde ide;

	public OracleProvidersForm()
	{
		Text = "About dotConnect for Oracle";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		StartPosition = FormStartPosition.CenterScreen;
		MinimizeBox = MaximizeBox = false;
		ClientSize = new Size(480, 260);
		lbProduct.SetBounds(12, 12, 456, 40);
		lvAssemblies.SetBounds(12, 56, 456, 160);
		lvAssemblies.View = View.Details;
		lvAssemblies.Columns.Add("Assembly", 200);
		lvAssemblies.Columns.Add("Version", 90);
		lvAssemblies.Columns.Add("Location", 160);
		btOk.Text = "OK";
		btOk.DialogResult = DialogResult.OK;
		btOk.SetBounds(393, 226, 75, 24);
		AcceptButton = CancelButton = btOk;
		Controls.AddRange(new Control[] { lbProduct, lvAssemblies, btOk });
	}

	/// <summary>The IDE the add-in runs in; the box names it.</summary>
	public void SetIde(IIde ide)
	{
		this.ide = ide;
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		lbProduct.Text = "dotConnect for Oracle " + typeof(OracleConnection).Assembly.GetName().Version;
		EnvDTE.DTE dte = ide is VsIde ? ((VsIde)ide).Dte : null;
		if (dte != null)
			lbProduct.Text += Environment.NewLine + dte.Name + " " + dte.Version;
		lvAssemblies.Items.Clear();
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			AssemblyName name = assembly.GetName();
			if (name.Name.StartsWith("Devart.Data", StringComparison.Ordinal))
				lvAssemblies.Items.Add(new ListViewItem(new string[] { name.Name, name.Version.ToString(), assembly.IsDynamic ? "" : assembly.Location }));
		}
	}
}
}
