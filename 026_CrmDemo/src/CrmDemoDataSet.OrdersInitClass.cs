/*
 * Builds the schema and the data-access commands of the orders table inside a strongly typed
 * Oracle dataset. The single initializer defines eight typed columns, makes OrderID the primary
 * key and makes sure a connection exists. It then creates select, insert, update and delete
 * commands that all use that one connection. Each command's parameters draw their values from row
 * columns; update and delete read the row's original values, so they touch a database row only if
 * it still matches what was loaded. A table mapping and a few provider settings finish the setup,
 * so the table can be filled by the select command and saved back through the other three.
 */
namespace CrmDemo {
    using System;
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class CrmDemoDataSet : global::Devart.Data.Oracle.OracleDataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class OrdersDataTable : global::Devart.Data.Oracle.OracleDataTable, System.Collections.IEnumerable {
            /// <summary>
            /// Runs once during table setup and must finish before any fill or save, because every
            /// column, command, parameter and mapping used later is created here. Columns are added
            /// first so the constraint and nullability lines can use the column fields. The
            /// connection check comes before the commands because each command takes the table's
            /// connection when it is created.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Column names must stay equal to the database column names and to the
                // SourceColumn values of the parameters below, because the table mapping at the
                // end pairs them by name.
                this.columnOrderID = new global::System.Data.DataColumn("OrderID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOrderID);
                this.columnCompanyID = new global::System.Data.DataColumn("CompanyID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCompanyID);
                this.columnContactID = new global::System.Data.DataColumn("ContactID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnContactID);
                // OrderDate and ShipDate are both DateTime, matching the DateTime parameters bound
                // to them below; only OrderDate is later made non-nullable.
                this.columnOrderDate = new global::System.Data.DataColumn("OrderDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOrderDate);
                // Freight and Discount are stored as double and bound as DbType.Double, so they
                // travel as floating point; the update and delete filters compare them by plain
                // equality with the values originally loaded.
                this.columnFreight = new global::System.Data.DataColumn("Freight", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFreight);
                this.columnShipDate = new global::System.Data.DataColumn("ShipDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnShipDate);
                this.columnShipCompanyID = new global::System.Data.DataColumn("ShipCompanyID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnShipCompanyID);
                this.columnDiscount = new global::System.Data.DataColumn("Discount", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDiscount);
                // The third argument marks this unique constraint as the primary key, so the table
                // rejects a second row with the same OrderID and Rows.Find can look rows up by it.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnOrderID}, true));
                // OrderID and OrderDate are the only columns that may not hold null. That is why
                // the filters below compare them directly, while every other column gets an
                // IsNull_ companion parameter. Adding a row without either value fails in the
                // table before anything reaches the database.
                this.columnOrderID.AllowDBNull = false;
                // Repeats on the column what the primary-key constraint above already enforces.
                this.columnOrderID.Unique = true;
                this.columnOrderDate.AllowDBNull = false;
                // An existing connection is kept; a new one is built from the application settings
                // string only when none has been assigned. Whatever connection is present at this
                // point is the one every command below uses.
                if ((this.Connection == null)) {
                    this.Connection = new global::Devart.Data.Oracle.OracleConnection(global::CrmDemo.Properties.Settings.Default.crm_demoConnectionString);
                }
				// The select uses select *, so result columns arrive under their database names
				// and reach the DataColumns through the same-name mappings at the end.
				SelectCommand = new global::Devart.Data.Oracle.OracleCommand();
				// Oracle folds the unquoted schema name to upper case but keeps the quoted table
				// name exactly as written, so the table must exist under that mixed-case name.
				SelectCommand.CommandText = "select * from CRM_DEMO.\"Orders\"";
				SelectCommand.CommandType = global::System.Data.CommandType.Text;
				SelectCommand.Connection = this.Connection;
				// The insert lists every column, including OrderID, so the key must be set on the
				// row before saving; nothing here generates it.
				InsertCommand = new global::Devart.Data.Oracle.OracleCommand();
				InsertCommand.CommandText = "INSERT INTO \"CRM_DEMO\".\"Orders\" (\"OrderID\", \"CompanyID\", \"ContactID\", \"OrderDate\", " +
					"\"Freight\", \"ShipDate\", \"ShipCompanyID\", \"Discount\") VALUES (:OrderID, :CompanyID, :" +
					"ContactID, :OrderDate, :Freight, :ShipDate, :ShipCompanyID, :Discount)";
				InsertCommand.CommandType = global::System.Data.CommandType.Text;
				InsertCommand.Connection = this.Connection;
				// Each insert parameter reads the Current version of its SourceColumn, which is
				// the row's value as edited at save time. Each ParameterName matches a placeholder
				// in the SQL, without the leading colon.
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "OrderID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "CompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "CompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "ContactID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ContactID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "OrderDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Freight", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Freight", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "ShipDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "ShipCompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipCompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				InsertCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Discount", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Discount", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				// The update writes all eight columns from current values but finds the row by the
				// values originally loaded, which is an optimistic concurrency check. If another
				// session changed any column after the fill, the WHERE clause matches no row and
				// the statement affects zero rows.
				UpdateCommand = new global::Devart.Data.Oracle.OracleCommand();
				// Nullable columns need a two-branch test because in SQL a comparison with NULL is
				// never true. For example, if CompanyID was originally null, IsNull_CompanyID is 1
				// and the first branch matches a column that is still null. If it was 42,
				// IsNull_CompanyID is 0, so the first branch fails and CompanyID = 42 decides.
				// OrderID and OrderDate are compared directly because they cannot be null.
				UpdateCommand.CommandText = @"UPDATE ""CRM_DEMO"".""Orders"" SET ""OrderID"" = :OrderID, ""CompanyID"" = :CompanyID, ""ContactID"" = :ContactID, ""OrderDate"" = :OrderDate, ""Freight"" = :Freight, ""ShipDate"" = :ShipDate, ""ShipCompanyID"" = :ShipCompanyID, ""Discount"" = :Discount WHERE ((""OrderID"" = :Original_OrderID) AND ((:IsNull_CompanyID = 1 AND ""CompanyID"" IS NULL) OR (""CompanyID"" = :Original_CompanyID)) AND ((:IsNull_ContactID = 1 AND ""ContactID"" IS NULL) OR (""ContactID"" = :Original_ContactID)) AND (""OrderDate"" = :Original_OrderDate) AND ((:IsNull_Freight = 1 AND ""Freight"" IS NULL) OR (""Freight"" = :Original_Freight)) AND ((:IsNull_ShipDate = 1 AND ""ShipDate"" IS NULL) OR (""ShipDate"" = :Original_ShipDate)) AND ((:IsNull_ShipCompanyID = 1 AND ""ShipCompanyID"" IS NULL) OR (""ShipCompanyID"" = :Original_ShipCompanyID)) AND ((:IsNull_Discount = 1 AND ""Discount"" IS NULL) OR (""Discount"" = :Original_Discount)))";
				UpdateCommand.CommandType = global::System.Data.CommandType.Text;
				UpdateCommand.Connection = this.Connection;
				// The first eight parameters feed the SET list from the Current row version, in
				// the same order as the placeholders in the statement.
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "OrderID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "CompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "CompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "ContactID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ContactID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "OrderDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Freight", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Freight", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "ShipDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "ShipCompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipCompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Discount", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Discount", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Current });
				// Original_OrderID takes the row's Original version, so the WHERE clause still
				// finds the row even when OrderID itself was edited and the SET clause changes the
				// key.
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_OrderID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				// With SourceColumnNullMapping true, this parameter carries a null flag for the
				// original CompanyID rather than its value, by the ADO.NET convention of 1 for
				// null and 0 otherwise. That is what the IsNull_ test in the statement expects,
				// and it is why every flag is Int32, even for double or date columns.
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_CompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "CompanyID", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				// Paired with the flag above: when the original value is null this parameter is
				// null too, and the first branch of the test supplies the match.
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_CompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "CompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_ContactID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ContactID", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_ContactID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ContactID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				// OrderDate has no IsNull_ flag because the column disallows null, so the filter
				// needs an exact DateTime match with the loaded value.
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_OrderDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_Freight", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Freight", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_Freight", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Freight", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_ShipDate", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipDate", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_ShipDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_ShipCompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipCompanyID", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_ShipCompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipCompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_Discount", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Discount", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				UpdateCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_Discount", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Discount", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				// The delete removes a row only if every column still equals its originally loaded
				// value. It uses the same filter and the same original-version parameters as the
				// update, so a row changed elsewhere after loading is left in place and zero rows
				// are affected.
				DeleteCommand = new global::Devart.Data.Oracle.OracleCommand();
				// Adding or removing a column means editing this clause, the update's clause and
				// both parameter lists together, with a flag and an original-value parameter for
				// each nullable column.
				DeleteCommand.CommandText = @"DELETE FROM ""CRM_DEMO"".""Orders"" WHERE ((""OrderID"" = :Original_OrderID) AND ((:IsNull_CompanyID = 1 AND ""CompanyID"" IS NULL) OR (""CompanyID"" = :Original_CompanyID)) AND ((:IsNull_ContactID = 1 AND ""ContactID"" IS NULL) OR (""ContactID"" = :Original_ContactID)) AND (""OrderDate"" = :Original_OrderDate) AND ((:IsNull_Freight = 1 AND ""Freight"" IS NULL) OR (""Freight"" = :Original_Freight)) AND ((:IsNull_ShipDate = 1 AND ""ShipDate"" IS NULL) OR (""ShipDate"" = :Original_ShipDate)) AND ((:IsNull_ShipCompanyID = 1 AND ""ShipCompanyID"" IS NULL) OR (""ShipCompanyID"" = :Original_ShipCompanyID)) AND ((:IsNull_Discount = 1 AND ""Discount"" IS NULL) OR (""Discount"" = :Original_Discount)))";
				DeleteCommand.CommandType = global::System.Data.CommandType.Text;
				DeleteCommand.Connection = this.Connection;
				// The delete binds no Current-version values; only Original values are bound, in
				// the order of the placeholders.
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_OrderID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_CompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "CompanyID", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_CompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "CompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_ContactID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ContactID", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_ContactID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ContactID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_OrderDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "OrderDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_Freight", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Freight", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_Freight", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Freight", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_ShipDate", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipDate", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_ShipDate", DbType = global::System.Data.DbType.DateTime, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipDate", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_ShipCompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipCompanyID", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_ShipCompanyID", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "ShipCompanyID", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "IsNull_Discount", DbType = global::System.Data.DbType.Int32, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Discount", SourceColumnNullMapping = true, SourceVersion = global::System.Data.DataRowVersion.Original });
				DeleteCommand.Parameters.Add(new global::Devart.Data.Oracle.OracleParameter { ParameterName = "Original_Discount", DbType = global::System.Data.DbType.Double, Direction = global::System.Data.ParameterDirection.Input, IsNullable = false, Size = 0, SourceColumn = "Discount", SourceColumnNullMapping = false, SourceVersion = global::System.Data.DataRowVersion.Original });
				// The mapping sends rows that arrive under the source table name into the dataset
				// table named Orders.
				this.TableMapping.DataSetTable = "Orders";
				this.TableMapping.SourceTable = "SourceTable1";
				// Each source column maps to a DataColumn of the same name. Renaming a DataColumn
				// means changing its mapping here as well as the SourceColumn values of the
				// parameters above.
				this.TableMapping.ColumnMappings.Add("OrderID", "OrderID");
				this.TableMapping.ColumnMappings.Add("CompanyID", "CompanyID");
				this.TableMapping.ColumnMappings.Add("ContactID", "ContactID");
				this.TableMapping.ColumnMappings.Add("OrderDate", "OrderDate");
				this.TableMapping.ColumnMappings.Add("Freight", "Freight");
				this.TableMapping.ColumnMappings.Add("ShipDate", "ShipDate");
				this.TableMapping.ColumnMappings.Add("ShipCompanyID", "ShipCompanyID");
				this.TableMapping.ColumnMappings.Add("Discount", "Discount");
				// CachedUpdates keeps edits in the table until they are saved through the insert,
				// update and delete commands above, instead of sending each change at once.
				this.CachedUpdates = true;
				this.FetchAll = false;
				// MaxRecords of 0 with StartRecord of 0 puts no cap on the fetched rows and starts
				// at the first one, following the usual ADO.NET fill convention.
				this.MaxRecords = 0;
				this.NonBlocking = false;
				this.QueryRecordCount = false;
				this.Quoted = false;
				this.ReturnProviderSpecificTypes = false;
				this.StartRecord = 0;
				this.UpdatingTable = "";
            }
        }
    }
}
