using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Samples.Geometry;

namespace Samples
{
	/// <summary>
	/// The sample browser: lists the demos, connects, runs a demo's CreateSql and DropSql through
	/// OracleScript and shows the demo's control.
	/// </summary>
	public class MainForm : Form
	{
		private readonly OracleConnection connection = new OracleConnection();
		private readonly ListBox lbDemos = new ListBox();
		private readonly TextBox tbConnectionString = new TextBox();
		private readonly Button btConnect = new Button();
		private readonly Button btCreate = new Button();
		private readonly Button btDrop = new Button();
		private readonly Label lbDescription = new Label();
		private readonly Panel pnDemo = new Panel();
		private BaseDemoControl demoControl;

		public MainForm(string connectionString)
		{
			Text = "Samples";
			ClientSize = new Size(720, 440);
			tbConnectionString.Text = connectionString;
			tbConnectionString.SetBounds(4, 4, 480, 20);
			btConnect.Text = "Connect";
			btConnect.SetBounds(490, 2, 70, 24);
			btConnect.Click += btConnect_Click;
			btCreate.Text = "Create";
			btCreate.SetBounds(566, 2, 70, 24);
			btCreate.Click += delegate { RunScript(SelectedDemo == null ? null : SelectedDemo.CreateSql); };
			btDrop.Text = "Drop";
			btDrop.SetBounds(642, 2, 70, 24);
			btDrop.Click += delegate { RunScript(SelectedDemo == null ? null : SelectedDemo.DropSql); };
			lbDemos.SetBounds(4, 30, 150, 406);
			lbDemos.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom;
			// Every Demo class of the program is listed, by name.
			foreach (Type type in typeof(Demo).Assembly.GetTypes())
				if (type.IsSubclassOf(typeof(Demo)) && !type.IsAbstract)
					lbDemos.Items.Add(Activator.CreateInstance(type));
			lbDemos.Sorted = true;
			lbDemos.SelectedIndexChanged += delegate { ShowDemo(); };
			lbDescription.SetBounds(160, 30, 556, 60);
			lbDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			pnDemo.SetBounds(160, 94, 556, 342);
			pnDemo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			Controls.AddRange(new Control[] { tbConnectionString, btConnect, btCreate, btDrop, lbDemos, lbDescription, pnDemo });
		}

		public Demo SelectedDemo { get { return lbDemos.SelectedItem as Demo; } }

		private void btConnect_Click(object sender, EventArgs e)
		{
			try
			{
				if (connection.State != ConnectionState.Closed)
					connection.Close();
				connection.ConnectionString = tbConnectionString.Text;
				connection.Open();
				ShowDemo();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text);
			}
		}

		private void RunScript(string sql)
		{
			if (sql == null)
				return;
			try
			{
				new OracleScript(sql, connection).Execute();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text);
			}
		}

		/// <summary>Shows the selected demo's description and a fresh control on the connection.</summary>
		private void ShowDemo()
		{
			Demo demo = SelectedDemo;
			lbDescription.Text = demo == null ? string.Empty : demo.FullDescription;
			if (demoControl != null)
			{
				pnDemo.Controls.Remove(demoControl);
				demoControl.Dispose();
				demoControl = null;
			}
			if (demo == null)
				return;
			demoControl = demo.GetDemoControl(connection);
			demoControl.Dock = DockStyle.Fill;
			pnDemo.Controls.Add(demoControl);
		}
	}
}
