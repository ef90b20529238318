using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security.Permissions;
using Microsoft.DataWarehouse.Design;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle.AnalysisServices
{
	public class OracleSchema : IDbSchema
	{
		private DbConnection dbConnection;

		private static string[] ConvertRestrictions(string collectionName, string[] restrictionValues)
		{
			// Null or empty input stays null, so the caller can tell that no filter was given and
			// apply its own default.
			if ( restrictionValues == null || restrictionValues.Length == 0 )
				return null;
			
			string[] result = null;

			// http://ms-help://MS.SQLCC.v80/MS.SQLSVR.v80.en/MS.SQLDTS.v80.en/sqldata8/html/cb537722-a7c7-43bb-bfc1-8328353b73dd.htm
			// OleDb / ADO.Net:
			// 
			// The supported restrictions are described in 
			// the following set of tables. 
			// 
			// Restriction	Column name 
			// TABLE_CATALOG	TABLE_CATALOG 
			// TABLE_SCHEMA	TABLE_SCHEMA 
			// TABLE_NAME	TABLE_NAME 
			// TABLE_TYPE	TABLE NATURE
			//
			// Restriction	Column name 
			// --- The VIEWS schema rowset contains the following restrictions. 
			// TABLE_CATALOG	TABLE_CATALOG 
			// TABLE_SCHEMA	TABLE_SCHEMA 
			// TABLE_NAME	TABLE_NAME 
			//
			// Restriction	Column name 
			// --- The COLUMNS schema rowset contains the following restrictions. 
			// TABLE_CATALOG	TABLE_CATALOG 
			// TABLE_SCHEMA	TABLE_SCHEMA 
			// TABLE_NAME	TABLE_NAME 
			// COLUMN_NAME	COLUMN_NAME
			//
			// OleDbSchemaGuid.Indexes:
            // --- The INDEXES schema rowset contains the following restrictions. 
			// TABLE_CATALOG	TABLE_CATALOG 
			// TABLE_SCHEMA	TABLE_SCHEMA 
			// TABLE_NAME	TABLE_NAME 
			// TYPE	TYPE 
			// INDEX_NAME	INDEX_NAME 
			//
			// OleDbSchemaGuid.IndexColumns
			// --- The INDEXES schema rowset contains the following restrictions. 
			// TABLE_CATALOG	TABLE_CATALOG 
			// TABLE_SCHEMA	TABLE_SCHEMA 
			// TABLE_NAME	TABLE_NAME 
			// INDEX_NAME	INDEX_NAME 
			// COLUMN_NAME	COLUMN_NAME
			//
			// Restriction	Column name 
			// --- The FOREIGN_KEYS schema rowset contains the following restrictions. 
			// PK_TABLE_CATALOG	PK_TABLE_CATALOG 
			// PK_TABLE_SCHEMA	PK_TABLE_SCHEMA 
			// PK_TABLE_NAME	PK_TABLE_NAME
			// TABLE_CATALOG	FK_TABLE_CATALOG 
			// TABLE_SCHEMA	FK_TABLE_SCHEMA 
			// TABLE_NAME	FK_TABLE_NAME 
			
			try
			{

                // Each branch reads fixed positions, so a shorter array throws
                // IndexOutOfRangeException, which the catch below rethrows as a restriction-count
                // error. A collection not listed here leaves the result null.
                if (collectionName == "Tables")
                {
                    // The designer sends schema then table; the last slot (table type) stays null
                    // so that views come back as well.
                    result = new[]{restrictionValues[0], restrictionValues[1], null};
                }
				else if ( collectionName == "Views" )
				{
                    result = new[] { restrictionValues[0], restrictionValues[1] };
                }
				else if ( collectionName == "Columns" )
				{
					result = new[]{restrictionValues[0], restrictionValues[1], restrictionValues[2]};
				}
                else if (collectionName == "UniqueKeys")
                {
                    // The designer passes schema, index name, table; the provider's index
                    // collections take index schema, index name, table schema, table, with null in
                    // the slot the designer never sets. Example: {"HR", "PK_EMP", "EMP"} becomes
                    // {null, "PK_EMP", "HR", "EMP"}.
                    result = new[] { null, restrictionValues[1], restrictionValues[0], restrictionValues[2] };
                }
                else if (collectionName == "UniqueKeyColumns")
                {
					result = new[]{null, restrictionValues[1], restrictionValues[0], restrictionValues[2]};
                }
                else if (collectionName == "ForeignKeys" || collectionName == "ForeignKeyColumns")
				{
                    // Foreign key restrictions are already in the order the provider expects, so
                    // they pass through unchanged.
                    result = restrictionValues;
                }

				return result;
			}
			catch (System.Exception)
			{
				throw new System.Exception("The number of restrictions is not valid.");
			}
		}

		[StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100272736AD" +
			"6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7" +
			"BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7B" +
			"F210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7" +
			"D3B28F1F6E4C8")]
		public void Dispose() 
		{ 
			// Only the reference is released; the connection is owned by whoever set it and is not
			// closed here.
			dbConnection = null;
		}

		[StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100272736AD" +
			"6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7" +
			"BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7B" +
			"F210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7" +
			"D3B28F1F6E4C8")]
		public DataTable GetSchema() 
		{
			// The connection must be set through DbConnection before any schema call.
			if (dbConnection == null)
				throw new InvalidOperationException("The DbConnection is not initialized.");

			return dbConnection.GetSchema(); 
		}

		[StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100272736AD" +
			"6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7" +
			"BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7B" +
			"F210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7" +
			"D3B28F1F6E4C8")]
		public DataTable GetSchema(string collectionName) 
		{ 
			return GetSchema(collectionName, (string[]) null); 
		}

		[StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100272736AD" +
			"6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7" +
			"BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7B" +
			"F210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7" +
			"D3B28F1F6E4C8")]
		public DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			if (dbConnection == null)
				throw new InvalidOperationException("The DbConnection is not initialized.");

			DataTable result = null;

			restrictionValues = ConvertRestrictions(collectionName, restrictionValues);

			if (collectionName == "Tables")
			{
				// With no restrictions, the list is limited to the connection's user id in upper
				// case, taken as the schema. The cast means this path needs an OracleConnection.
				result = dbConnection.GetSchema("ssistables", (restrictionValues != null ? restrictionValues : new string[] { ((OracleConnection)dbConnection).UserId.ToUpper() }));

				// Renaming a column that is missing throws NullReferenceException, so these names
				// must match what the provider returns for "ssistables".
				result.Columns["Schema"].ColumnName="SchemaName";
				result.Columns["Name"].ColumnName="TableName";

				foreach (DataRow row in result.Rows)
				{
					// Every type other than "View", matched without regard to case, is reported as
					// TABLE, so the designer sees only these two values. A null type also becomes
					// TABLE.
					if  (!String.Equals(row["TableType"] as string, "View", StringComparison.InvariantCultureIgnoreCase))
                    {
						row["TableType"]="TABLE";
                    }
                    else
                    {
                        row["TableType"]="VIEW";
                    }
				}

				return result;

			}
            else if (collectionName == "Columns")
			{
				result = dbConnection.GetSchema(collectionName, restrictionValues);
				result.Columns["Schema"].ColumnName="SchemaName";
                result.Columns["Table"].ColumnName = "TableName";

				result.Columns["Name"].ColumnName="ColumnName";
				result.Columns["DataType"].ColumnName="NativeDataType";
				result.Columns["Position"].ColumnName="Ordinal";
				result.Columns["Length"].ColumnName="DataSize";

				return result;
			}
            else if (collectionName == "UniqueKeys" || collectionName == "UniqueKeyColumns")
			{
                // Unique keys are served from the provider's index collections, which also hold
                // indexes that are not unique.
                string tmpCollectionName = collectionName == "UniqueKeys" ? "Indexes" : "IndexColumns";

                result = dbConnection.GetSchema(tmpCollectionName, restrictionValues);

				result.Columns["Schema"].ColumnName="SchemaName";
				result.Columns["Table"].ColumnName="TableName";

				// "Name" is the index in Indexes, which becomes Index as IndexColumns names it, and
				// the column in IndexColumns, which becomes ColumnName.
				result.Columns["Name"].ColumnName = collectionName == "UniqueKeys" ? "Index" : "ColumnName";

				return result;
			}
			else if (collectionName == "ForeignKeys")
			{

				result = dbConnection.GetSchema(collectionName, restrictionValues);

				result.Columns["Schema"].ColumnName="SchemaName";

				result.Columns["Name"].ColumnName = "ForeignKeyName";
				result.Columns["Table"].ColumnName = "TableName";
				result.Columns["ReferencedTable"].ColumnName = "ReferencedTableName";
				result.Columns["ReferencedKey"].ColumnName = "ReferencedColumnName";

				return result;
			}
			else if (collectionName == "ForeignKeyColumns")
			{
				// Foreign key columns are not queried; callers get null instead of a table.
				return null;
            }
            else
			{
				// Any other collection is passed through with its restrictions converted and its
				// columns left as the provider names them. Because the conversion returns null for
				// such names, the restrictions given are dropped.
				return dbConnection.GetSchema(collectionName, restrictionValues);
			}

		}

		public DbConnection DbConnection {
			get { return dbConnection; }
			set {
				dbConnection = value;
			}
		}

	}
}
