/*
 * Drop-down editors that list server objects for queue properties: payload types, queue names and
 * payload array types. Each finds an OracleConnection on the edited instance, opens it if needed,
 * queries Oracle dictionary views and returns quoted names, either owner-qualified when allSchema
 * is true or bare names limited to the connected user's schema. A failure shows a message box and
 * returns whatever was collected before it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using System.Web.UI.Design;
using System.Data;
using Microsoft.Win32;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleQueuePayloadTypeEditor : DropDownDatadaseObjectEditor
	{
		protected override IList GetItems(bool allSchema, object instance)
		{
			ArrayList types = new ArrayList();
			try
			{
				OracleConnection con = null;
				// The connection is read by reflection, so any edited object with a public
				// Connection property works.
				PropertyInfo pi = instance.GetType().GetProperty("Connection");
				if (pi != null)
					con = pi.GetValue(instance, null) as OracleConnection;
				else if (instance is OracleQueueTableOptions)
				{
					// Options objects carry no connection, so the container is searched for the
					// OracleQueueTable whose Options is this same instance, and its connection is
					// used.
					foreach (Component comp in currentContext.Container.Components)
						if (comp is OracleQueueTable)
							if ((comp as OracleQueueTable).Options == instance)
							{
								con = (comp as OracleQueueTable).Connection;
								break;
							}
				}
				if (con == null)
					throw new Exception("Connection property has not been initialized.");
				if (con.State != System.Data.ConnectionState.Open)
					con.Open();
				// With allSchema false the text becomes "SELECT owner, type_name FROM
				// sys.all_types WHERE owner is not null AND owner = :owner ORDER BY owner,
				// type_name".
				string SQL = "SELECT owner, type_name FROM sys.all_types WHERE owner is not null";
				if (!allSchema)
					SQL += " AND owner = :owner";
				SQL += " ORDER BY owner, type_name";
				OracleCommand cmd = new OracleCommand(SQL, con);
				if (!allSchema)
					cmd.Parameters.Add(new OracleParameter("owner", con.UserId.ToUpper(CultureInfo.InvariantCulture)));
				using (OracleDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						// With allSchema the item is the quoted owner, a dot and the quoted type
						// name; otherwise it is the quoted type name alone.
						if (allSchema)
							types.Add(Utils.QuoteIdentifier(reader.GetString(0)) + "." + Utils.QuoteIdentifier(reader.GetString(1)));
						else
							types.Add(Utils.QuoteIdentifier(reader.GetString(1)));
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Can't retrieve type names from the server.\r\n" + ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			// Added after the try, so RAW is always the last item, even when the query failed.
			types.Add("RAW");
			return types;
		}
	}

	public class OracleQueueNameEditor : DropDownDatadaseObjectEditor
	{
		protected override IList GetItems(bool allSchema, object instance)
		{
			ArrayList names = new ArrayList();
			try
			{
				OracleConnection con = null;
				string queueTableName = null;
				PropertyInfo pi = instance.GetType().GetProperty("Connection");
				PropertyInfo pi1 = instance.GetType().GetProperty("QueueTableName");
				if (pi != null)
					con = pi.GetValue(instance, null) as OracleConnection;
				if (pi1 != null)
					queueTableName = pi1.GetValue(instance, null) as string;
				if (con == null)
					throw new Exception("Connection property has not been initialized.");
				if (con.State != System.Data.ConnectionState.Open)
					con.Open();
				// With no queue table name, every queue visible in sys.all_queues is listed; this
				// query has no base WHERE, so the owner filter starts one.
				if (queueTableName == null || queueTableName == string.Empty)
				{
					string SQL = "SELECT owner, name FROM sys.all_queues";
					if (!allSchema)
						SQL += " WHERE owner = :owner";
					SQL += " ORDER BY owner, name";
					OracleCommand cmd = new OracleCommand(SQL, con);
					if (!allSchema)
						cmd.Parameters.Add(new OracleParameter("owner", con.UserId.ToUpper(CultureInfo.InvariantCulture)));
					using (OracleDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							if (allSchema)
								names.Add(Utils.QuoteIdentifier(reader.GetString(0)) + "." + Utils.QuoteIdentifier(reader.GetString(1)));
							else
								names.Add(Utils.QuoteIdentifier(reader.GetString(1)));
						}
					}
				}
				else
				{
					// With a queue table name, the list comes from the table's GetQueueNames and
					// is added without further quoting.
					OracleQueueTable queuetable = new OracleQueueTable(queueTableName, con);
					foreach (string name in queuetable.GetQueueNames())
						names.Add(name);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Can't retrieve queue names from the server.\r\n" + ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			return names;
		}
	}

	public class OracleQueuePayloadArrayTypeEditor : DropDownDatadaseObjectEditor
	{
		protected override IList GetItems(bool allSchema, object instance)
		{
			ArrayList types = new ArrayList();
			try
			{
				OracleConnection con = null;
				PropertyInfo pi = instance.GetType().GetProperty("Connection");
				if (pi != null)
					con = pi.GetValue(instance, null) as OracleConnection;
				if (con == null)
					throw new Exception("Connection property has not been initialized.");
				if (con.State != System.Data.ConnectionState.Open)
					con.Open();
				// Lists collection types whose element type has an owner, or whose elements are
				// BLOB, CLOB or BFILE; unlike the payload editor, RAW is not added.
				string SQL = "SELECT owner, type_name FROM sys.ALL_COLL_TYPES WHERE (ELEM_TYPE_OWNER is not null " +
"OR (ELEM_TYPE_NAME = 'BLOB' OR ELEM_TYPE_NAME = 'CLOB' OR ELEM_TYPE_NAME = 'BFILE'))";
				if (!allSchema)
					SQL += " AND owner = :owner";
				SQL += " ORDER BY owner, type_name";
				OracleCommand cmd = new OracleCommand(SQL, con);
				if (!allSchema)
					cmd.Parameters.Add(new OracleParameter("owner", con.UserId.ToUpper(CultureInfo.InvariantCulture)));
				using (OracleDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						if (allSchema)
							types.Add(Utils.QuoteIdentifier(reader.GetString(0)) + "." + Utils.QuoteIdentifier(reader.GetString(1)));
						else
							types.Add(Utils.QuoteIdentifier(reader.GetString(1)));
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Can't retrieve array type names from the server.\r\n" + ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			return types;
		}
	}
}
