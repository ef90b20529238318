#pragma warning disable 1591

namespace CrmDemo {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class CrmDemoDataSet : global::Devart.Data.Oracle.OracleDataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.Serializable()]
        public partial class ProductsDataTable : global::Devart.Data.Oracle.OracleDataTable, global::System.Collections.IEnumerable {

            /// <summary>
            /// Builds the table in a fixed order: columns, then constraints, then the connection,
            /// then the four commands, then the mapping and settings. Columns come first because
            /// the constraint and the column flags refer to the column fields. The connection comes
            /// before the commands because each OracleCommand receives whatever this.Connection
            /// holds when it is constructed. DebuggerNonUserCode makes the debugger step over this
            /// method when Just My Code is on.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Each column has a null expression and MappingType.Element, so it stores plain
                // values and is written as an XML element. Adding each column right after creating
                // it gives the table its ordinal layout: ProductID at 0 through Discontinued at 8.
                // The names given here must stay equal to the SourceColumn names of the parameters
                // and the mapping entries below, or values will not reach the SQL.
                this.columnProductID = new global::System.Data.DataColumn("ProductID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProductID);
                // ProductName is a string column; it is made non-nullable a few lines below, after
                // all columns exist.
                this.columnProductName = new global::System.Data.DataColumn("ProductName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProductName);
                // CategoryID is an int that keeps the default AllowDBNull of true, so rows may
                // hold DBNull here. The update and delete WHERE clauses handle that case with the
                // IsNull_CategoryID flag.
                this.columnCategoryID = new global::System.Data.DataColumn("CategoryID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCategoryID);
                // UnitName is a nullable string, matched in the WHERE clauses through its own
                // IsNull_UnitName flag.
                this.columnUnitName = new global::System.Data.DataColumn("UnitName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUnitName);
                // UnitScale is an int column and may be null; it is bound as Int32 in every
                // command.
                this.columnUnitScale = new global::System.Data.DataColumn("UnitScale", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUnitScale);
                // InStock is an int column and may be null; it is bound as Int32 in every command.
                this.columnInStock = new global::System.Data.DataColumn("InStock", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInStock);
                // Price is stored as double, so values read and bound for it are doubles. The
                // WHERE clauses compare the stored value for exact equality with the original one.
                this.columnPrice = new global::System.Data.DataColumn("Price", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPrice);
                // DiscontinuedPrice is a second double column, nullable, and is handled exactly
                // like Price in every command.
                this.columnDiscontinuedPrice = new global::System.Data.DataColumn("DiscontinuedPrice", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDiscontinuedPrice);
                // Discontinued is an int column. It gets a default of 0 below, so new rows have a
                // value for it even when the caller sets none.
                this.columnDiscontinued = new global::System.Data.DataColumn("Discontinued", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDiscontinued);
                // The last argument, true, makes this unique constraint the table's primary key,
                // so ProductID becomes what row lookup by key searches. Adding a second row with
                // an existing ProductID, for example two rows with 7, is rejected with a
                // ConstraintException.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnProductID}, true));
                // A primary key column cannot hold DBNull, so adding a row without ProductID
                // fails. Unique=true states the same rule on the column that the constraint above
                // already enforces.
                this.columnProductID.AllowDBNull = false;
                this.columnProductID.Unique = true;
                // ProductName is required in every row. This matches the WHERE clauses below,
                // which compare Original_ProductName directly and, unlike the nullable columns,
                // have no IsNull_ branch for it.
                this.columnProductName.AllowDBNull = false;
                // A row created without setting Discontinued gets 0 rather than DBNull. Example:
                // adding a row with only ProductID 12 and ProductName set leaves Discontinued at
                // 0, and the INSERT then binds :Discontinued to 0.
                this.columnDiscontinued.DefaultValue = ((int)(0));
                // An existing connection is kept, so a caller that assigned Connection before this
                // ran shares it with the commands. Otherwise a new connection is built from the
                // crm_demoConnectionString application setting; nothing here opens it.
                if ((this.Connection == null)) {
                    this.Connection = new global::Devart.Data.Oracle.OracleConnection(global::CrmDemo.Properties.Settings.Default.crm_demoConnectionString);
                }
                // The schema-qualified, double-quoted "Products" name is case-sensitive in Oracle.
                // The SELECT lists no columns, so whatever comes back is tied to DataColumns by
                // name through TableMapping below, not by position.
                this.SelectCommand = new global::Devart.Data.Oracle.OracleCommand("select * from CRM_DEMO.\"Products\"", this.Connection);
                this.SelectCommand.CommandType = global::System.Data.CommandType.Text;
                // Each of the nine :Name placeholders is filled by the parameter of the same
                // ParameterName added below. All of them use the Current row version, so a new
                // row's values are sent as they stand. Renaming a placeholder requires renaming
                // its parameter too.
                this.InsertCommand = new global::Devart.Data.Oracle.OracleCommand("INSERT INTO \"CRM_DEMO\".\"Products\" (\"ProductID\", \"ProductName\", \"CategoryID\", \"" +
                        "UnitName\", \"UnitScale\", \"InStock\", \"Price\", \"DiscontinuedPrice\", \"Discontinued\") VALUES (:ProductID" +
                        ", :ProductName, :CategoryID, :UnitName, :UnitScale, :InStock, :Price, :Discontinued" +
                        "Price, :Discontinued)", this.Connection);
                // CommandType.Text sends the string as SQL to run, not as the name of a stored
                // procedure.
                this.InsertCommand.CommandType = global::System.Data.CommandType.Text;
                // The single param variable is reassigned to a new OracleParameter for each block.
                // Every parameter added is therefore a separate object, and changing one block
                // does not affect the others.
                global::Devart.Data.Oracle.OracleParameter param = new global::Devart.Data.Oracle.OracleParameter();
                // ProductID is bound as Int32 input. Size 0 leaves the size to the bound value.
                // SourceColumnNullMapping false means the column's actual value is sent, read from
                // the Current version of the row being inserted.
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "ProductID";
                param.Size = 0;
                param.SourceColumn = "ProductID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // ProductName is bound as a string, taking the row's current text, which the
                // column rule above guarantees is never null.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "ProductName";
                param.Size = 0;
                param.SourceColumn = "ProductName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // CategoryID is bound from the current value; a row holding DBNull sends a
                // database NULL here.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // UnitName is bound as a string from its current value.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "UnitName";
                param.Size = 0;
                param.SourceColumn = "UnitName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // UnitScale and the next parameter, InStock, are both bound as Int32 from their
                // current values.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "UnitScale";
                param.Size = 0;
                param.SourceColumn = "UnitScale";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "InStock";
                param.Size = 0;
                param.SourceColumn = "InStock";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // Price and the next parameter, DiscontinuedPrice, are bound as Double, matching
                // their double DataColumns.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Price";
                param.Size = 0;
                param.SourceColumn = "Price";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "DiscontinuedPrice";
                param.Size = 0;
                param.SourceColumn = "DiscontinuedPrice";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // Discontinued is bound as Int32; for rows that never set it, it carries the
                // default 0 from the column definition.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Discontinued";
                param.Size = 0;
                param.SourceColumn = "Discontinued";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // The SET list writes every column from the Current version, ProductID included,
                // while the WHERE list matches on Original values. So a key change works: changing
                // ProductID from 7 to 9 runs SET "ProductID" = 9 ... WHERE "ProductID" = 7. Each
                // nullable column is matched by (flag = 1 AND column IS NULL) OR column =
                // original. Example: an original CategoryID of NULL gives flag 1, so the first
                // branch matches. An original of 5 gives flag 0, so only "CategoryID" = 5 can
                // match. If any column changed in the database since loading, the WHERE matches no
                // row.
                this.UpdateCommand = new global::Devart.Data.Oracle.OracleCommand("UPDATE \"CRM_DEMO\".\"Products\" SET \"ProductID\" = :ProductID, \"ProductName\" = :Produ" +
                        "ctName, \"CategoryID\" = :CategoryID, \"UnitName\" = :UnitName, \"UnitScale\" = :UnitS" +
                        "cale, \"InStock\" = :InStock, \"Price\" = :Price, \"DiscontinuedPrice\" = :Discontinu" +
                        "edPrice, \"Discontinued\" = :Discontinued WHERE ((\"ProductID\" = :Original_Product" +
                        "ID) AND (\"ProductName\" = :Original_ProductName) AND ((:IsNull_CategoryID = 1 AND" +
                        " \"CategoryID\" IS NULL) OR (\"CategoryID\" = :Original_CategoryID)) AND ((:IsNull_Un" +
                        "itName = 1 AND \"UnitName\" IS NULL) OR (\"UnitName\" = :Original_UnitName)) AND ((:I" +
                        "sNull_UnitScale = 1 AND \"UnitScale\" IS NULL) OR (\"UnitScale\" = :Original_UnitSca" +
                        "le)) AND ((:IsNull_InStock = 1 AND \"InStock\" IS NULL) OR (\"InStock\" = :Original_" +
                        "InStock)) AND ((:IsNull_Price = 1 AND \"Price\" IS NULL) OR (\"Price\" = :Original_P" +
                        "rice)) AND ((:IsNull_DiscontinuedPrice = 1 AND \"DiscontinuedPrice\" IS NULL) OR (\"" +
                        "DiscontinuedPrice\" = :Original_DiscontinuedPrice)) AND ((:IsNull_Discontinued = 1" +
                        " AND \"Discontinued\" IS NULL) OR (\"Discontinued\" = :Original_Discontinued)))", this.Connection);
                // The SQL string is run as text.
                this.UpdateCommand.CommandType = global::System.Data.CommandType.Text;
                // The first nine update parameters mirror the insert ones but are new objects in
                // the update's own collection. They feed the SET list with Current values.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "ProductID";
                param.Size = 0;
                param.SourceColumn = "ProductID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // ProductName for the SET list is taken from the row's Current version.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "ProductName";
                param.Size = 0;
                param.SourceColumn = "ProductName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // CategoryID for the SET list comes from the Current version and may be null,
                // which writes NULL to the database column.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // UnitName for the SET list, taken from the current value.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "UnitName";
                param.Size = 0;
                param.SourceColumn = "UnitName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // UnitScale for the SET list, taken from the current value.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "UnitScale";
                param.Size = 0;
                param.SourceColumn = "UnitScale";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // InStock for the SET list, taken from the current value.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "InStock";
                param.Size = 0;
                param.SourceColumn = "InStock";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // Price for the SET list, bound as Double from the current value.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Price";
                param.Size = 0;
                param.SourceColumn = "Price";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // DiscontinuedPrice for the SET list, bound as Double from the current value.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "DiscontinuedPrice";
                param.Size = 0;
                param.SourceColumn = "DiscontinuedPrice";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // Discontinued is the last SET parameter. From here on, every update parameter
                // reads the Original version and feeds the WHERE clause.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Discontinued";
                param.Size = 0;
                param.SourceColumn = "Discontinued";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // Original_ProductID reads the value the row had when it was loaded or last
                // accepted. This lets the WHERE clause find the database row even if the current
                // ProductID has been edited.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_ProductID";
                param.Size = 0;
                param.SourceColumn = "ProductID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Original_ProductName is compared directly in the WHERE clause; a row whose name
                // changed in the database since loading will not match.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_ProductName";
                param.Size = 0;
                param.SourceColumn = "ProductName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // SourceColumnNullMapping true turns this parameter into a flag rather than a
                // value, following the ADO.NET update convention: 1 when the original CategoryID
                // is null, 0 otherwise. The SQL tests it only against 1, so it picks the IS NULL
                // branch for null originals. Its DbType is Int32 whatever the column's type.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // This carries the original CategoryID itself for the equality branch. When the
                // original is null, that comparison is never true, so only the flag branch can
                // match.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Flag for UnitName: Int32, 1 when the original UnitName is null, even though the
                // column holds strings.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_UnitName";
                param.Size = 0;
                param.SourceColumn = "UnitName";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // The original UnitName, bound as a string for the equality branch.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_UnitName";
                param.Size = 0;
                param.SourceColumn = "UnitName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Flag for UnitScale, paired with Original_UnitScale below.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_UnitScale";
                param.Size = 0;
                param.SourceColumn = "UnitScale";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // The original UnitScale value for the equality branch.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_UnitScale";
                param.Size = 0;
                param.SourceColumn = "UnitScale";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Flag for InStock, paired with Original_InStock below.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_InStock";
                param.Size = 0;
                param.SourceColumn = "InStock";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // The original InStock value for the equality branch.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_InStock";
                param.Size = 0;
                param.SourceColumn = "InStock";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Flag for Price. It is Int32 while the following Original_Price is Double: the
                // flag holds 0 or 1, not a price.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Price";
                param.Size = 0;
                param.SourceColumn = "Price";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // The original Price, compared for exact equality with the stored double.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Price";
                param.Size = 0;
                param.SourceColumn = "Price";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Flag for DiscontinuedPrice, built like the Price flag above.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_DiscontinuedPrice";
                param.Size = 0;
                param.SourceColumn = "DiscontinuedPrice";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // The original DiscontinuedPrice for the equality branch.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_DiscontinuedPrice";
                param.Size = 0;
                param.SourceColumn = "DiscontinuedPrice";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // Flag for Discontinued. Rows given the default 0 have a non-null original, so
                // this flag is 0 for them.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Discontinued";
                param.Size = 0;
                param.SourceColumn = "Discontinued";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // This is the last update parameter, and it completes the pairs of flag and value
                // used by the WHERE clause.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Discontinued";
                param.Size = 0;
                param.SourceColumn = "Discontinued";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                // The DELETE uses the same WHERE clause as the UPDATE and has no SET part, so it
                // needs only Original-version parameters. That fits deleted rows, which have no
                // Current version to read. A row changed in the database since loading matches
                // nothing and is not removed.
                this.DeleteCommand = new global::Devart.Data.Oracle.OracleCommand("DELETE FROM \"CRM_DEMO\".\"Products\" WHERE ((\"ProductID\" = :Original_ProductID) AND" +
                        " (\"ProductName\" = :Original_ProductName) AND ((:IsNull_CategoryID = 1 AND \"Cate" +
                        "goryID\" IS NULL) OR (\"CategoryID\" = :Original_CategoryID)) AND ((:IsNull_UnitName =" +
                        " 1 AND \"UnitName\" IS NULL) OR (\"UnitName\" = :Original_UnitName)) AND ((:IsNull_Uni" +
                        "tScale = 1 AND \"UnitScale\" IS NULL) OR (\"UnitScale\" = :Original_UnitScale)) AND (" +
                        "(:IsNull_InStock = 1 AND \"InStock\" IS NULL) OR (\"InStock\" = :Original_InStock)) A" +
                        "ND ((:IsNull_Price = 1 AND \"Price\" IS NULL) OR (\"Price\" = :Original_Price)) AND (" +
                        "(:IsNull_DiscontinuedPrice = 1 AND \"DiscontinuedPrice\" IS NULL) OR (\"Discontinued" +
                        "Price\" = :Original_DiscontinuedPrice)) AND ((:IsNull_Discontinued = 1 AND \"Disconti" +
                        "nued\" IS NULL) OR (\"Discontinued\" = :Original_Discontinued)))", this.Connection);
                // The SQL string is run as text.
                this.DeleteCommand.CommandType = global::System.Data.CommandType.Text;
                // The delete parameters repeat the update's WHERE parameters as new objects, in
                // the same order as the placeholders appear, starting with the original key.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_ProductID";
                param.Size = 0;
                param.SourceColumn = "ProductID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // The original ProductName, required to match exactly.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_ProductName";
                param.Size = 0;
                param.SourceColumn = "ProductName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // The null flag for CategoryID: 1 when the deleted row's original CategoryID was
                // null.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // The original CategoryID for the equality branch of the delete.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // Flag and value for UnitName follow, in the same pattern.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_UnitName";
                param.Size = 0;
                param.SourceColumn = "UnitName";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_UnitName";
                param.Size = 0;
                param.SourceColumn = "UnitName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // Flag and value for UnitScale follow.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_UnitScale";
                param.Size = 0;
                param.SourceColumn = "UnitScale";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_UnitScale";
                param.Size = 0;
                param.SourceColumn = "UnitScale";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // Flag and value for InStock follow.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_InStock";
                param.Size = 0;
                param.SourceColumn = "InStock";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_InStock";
                param.Size = 0;
                param.SourceColumn = "InStock";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // Flag and value for Price follow; the flag is Int32 and the value is Double.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Price";
                param.Size = 0;
                param.SourceColumn = "Price";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Price";
                param.Size = 0;
                param.SourceColumn = "Price";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // Flag and value for DiscontinuedPrice follow.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_DiscontinuedPrice";
                param.Size = 0;
                param.SourceColumn = "DiscontinuedPrice";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Double;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_DiscontinuedPrice";
                param.Size = 0;
                param.SourceColumn = "DiscontinuedPrice";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // Flag and value for Discontinued close the delete parameter list.
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Discontinued";
                param.Size = 0;
                param.SourceColumn = "Discontinued";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Discontinued";
                param.Size = 0;
                param.SourceColumn = "Discontinued";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                // The mapping links the fetched result, named SourceTable1, to the Products table.
                // ColumnMappings.Add takes the source column first and the DataColumn second.
                // Every pair here is identical, so renaming a database column means changing only
                // the first argument of its entry.
                this.TableMapping.DataSetTable = "Products";
                this.TableMapping.SourceTable = "SourceTable1";
                this.TableMapping.ColumnMappings.Add("ProductID", "ProductID");
                this.TableMapping.ColumnMappings.Add("ProductName", "ProductName");
                this.TableMapping.ColumnMappings.Add("CategoryID", "CategoryID");
                this.TableMapping.ColumnMappings.Add("UnitName", "UnitName");
                this.TableMapping.ColumnMappings.Add("UnitScale", "UnitScale");
                this.TableMapping.ColumnMappings.Add("InStock", "InStock");
                this.TableMapping.ColumnMappings.Add("Price", "Price");
                this.TableMapping.ColumnMappings.Add("DiscontinuedPrice", "DiscontinuedPrice");
                this.TableMapping.ColumnMappings.Add("Discontinued", "Discontinued");
                // With CachedUpdates on, row edits are held in the table as Added, Modified or
                // Deleted row states. When changes are applied, each row is sent through the
                // INSERT, UPDATE or DELETE command above according to its state.
                this.CachedUpdates = true;
                this.FetchAll = false;
                // MaxRecords 0 and StartRecord 0 follow the ADO.NET fill convention: fetching
                // starts at the first record and has no row cap.
                this.MaxRecords = 0;
                this.NonBlocking = false;
                this.QueryRecordCount = false;
                this.Quoted = false;
                // Off, so fetched values arrive as standard .NET types such as int, double and
                // string, which match the DataColumn types declared above.
                this.ReturnProviderSpecificTypes = false;
                this.StartRecord = 0;
                this.UpdatingTable = "";
            }
        }
    }
}

#pragma warning restore 1591
