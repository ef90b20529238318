using System;
using System.Data;
using System.Windows.Forms;
using Devart.Data.Oracle;

namespace Samples
{
	/// <summary>
	/// Panel of the object demo: reads EmpObject with an OracleDataReader, takes each row's
	/// Person column as an OracleObject and shows its attributes (the nested TAddress ones too)
	/// beside the plain columns.
	/// </summary>
	public class ObjectDemoControl : BaseDemoControl
	{
		private readonly OracleConnection connection;
		private readonly DataGridView grid = new DataGridView();
		private readonly Button btFill = new Button();

		public ObjectDemoControl(OracleConnection connection)
		{
			this.connection = connection;
			btFill.Text = "Fill";
			btFill.Dock = DockStyle.Top;
			btFill.Click += delegate { Fill(); };
			grid.Dock = DockStyle.Fill;
			grid.ReadOnly = true;
			Controls.Add(grid);
			Controls.Add(btFill);
		}

		/// <summary>The rows of EmpObject, one column per attribute of Person and its Address.</summary>
		public DataTable ReadEmployees()
		{
			DataTable table = new DataTable("EmpObject");
			foreach (string name in new[] { "Code", "Name", "Country", "City", "Street", "Apartment", "Phone", "BirthDate", "Job", "HireDate", "Sal" })
				table.Columns.Add(name, typeof(object));
			using (OracleCommand command = new OracleCommand("SELECT Code, Person, Job, HireDate, Sal FROM EmpObject ORDER BY Code", connection))
			using (OracleDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					OracleObject person = reader.GetValue(1) as OracleObject;
					OracleObject address = person == null || person.IsNull ? null : person["Address"] as OracleObject;
					table.Rows.Add(reader.GetValue(0),
						Attribute(person, "Name"), Attribute(address, "Country"), Attribute(address, "City"), Attribute(address, "Street"), Attribute(address, "Apartment"),
						Attribute(person, "Phone"), Attribute(person, "BirthDate"),
						reader.GetValue(2), reader.GetValue(3), reader.GetValue(4));
				}
			}
			return table;
		}

		private static object Attribute(OracleObject value, string name)
		{
			return value == null || value.IsNull ? DBNull.Value : value[name];
		}

		private void Fill()
		{
			try
			{
				grid.DataSource = ReadEmployees();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Object");
			}
		}
	}
}
