using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// Fills an object from what a data adapter's select command returns: a DataTable or a DataSet's
	/// table objectName with the rows, any other object's properties from the columns of the same
	/// name in the first row.
	/// </summary>
	public class ObjBinder
	{
		private readonly IDbDataAdapter adapter;
		private readonly string objectName;
		private readonly object instance;

		public ObjBinder(IDbDataAdapter adapter, string objectName, object instance)
		{
			this.adapter = adapter;
			this.objectName = objectName;
			this.instance = instance;
		}

		public void FillProperties()
		{
			DbDataAdapter dbAdapter = (DbDataAdapter)adapter;
			if (instance is DataTable)
			{
				dbAdapter.Fill((DataTable)instance);
				return;
			}
			if (instance is DataSet)
			{
				dbAdapter.Fill((DataSet)instance, objectName);
				return;
			}
			DataTable table = new DataTable(objectName);
			dbAdapter.Fill(0, 1, table);
			if (table.Rows.Count == 0)
				return;
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(instance);
			foreach (DataColumn column in table.Columns)
			{
				PropertyDescriptor property = properties.Find(column.ColumnName, true);
				if (property == null || property.IsReadOnly)
					continue;
				object value = table.Rows[0][column];
				property.SetValue(instance, value == DBNull.Value ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
			}
		}
	}
}
