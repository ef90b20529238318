/*
 * Fills a drop-down with Oracle queue table names read from sys.all_queue_tables. It lists either
 * every owner's tables as owner.table or only the current user's tables by bare name.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;

using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  public class OracleQueueTableNameEditor : DropDownDatadaseObjectEditor
  {
    protected override IList GetItems(bool allSchema, object instance)
    {
      ArrayList list = new ArrayList();
      try
      {
        OracleConnection connection = null;
        // The Connection is found by reflection on the edited instance, so any object exposing an
        // OracleConnection Connection property works.
        System.Reflection.PropertyInfo connectionProp = instance.GetType().GetProperty("Connection");
        if (connectionProp != null)
          connection = connectionProp.GetValue(instance, null) as OracleConnection;
        if (connection == null)
          throw new Exception("Connection property has not been initialized.");
        if (connection.State != ConnectionState.Open)
          connection.Open();

        string sql = "SELECT owner, queue_table FROM sys.all_queue_tables";
        if (!allSchema)
          sql = sql + " WHERE owner = :owner";
        sql = sql + " ORDER BY owner, queue_table";

        OracleCommand command = new OracleCommand(sql, connection);
        if (!allSchema)
          command.Parameters.Add(new OracleParameter("owner", connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture)));

        using (OracleDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            if (allSchema)
              list.Add(IdentifierHelper.QuoteIfNeeded(reader.GetString(0)) + "." + IdentifierHelper.QuoteIfNeeded(reader.GetString(1)));
            else
              list.Add(IdentifierHelper.QuoteIfNeeded(reader.GetString(1)));
          }
        }
      }
      catch (Exception ex)
      {
        // Errors are shown rather than thrown, and rows read before the failure are still
        // returned.
        MessageBox.Show("Can't retrieve queue table names from the server.\r\n" + ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      return list;
    }
  }
}
