namespace CrmDemo {
    


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class CrmDemoDataSet : global::Devart.Data.Oracle.OracleDataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class Product_CategoriesDataTable : global::Devart.Data.Oracle.OracleDataTable, global::System.Collections.IEnumerable {
            
            public event CrmDemoDataSet.Product_CategoriesRowChangeEventHandler Product_CategoriesRowDeleting {
                add {
                    this.t += value;
                }
                remove {
                    this.t -= value;
                }
            }
            
            public event CrmDemoDataSet.Product_CategoriesRowChangeEventHandler Product_CategoriesRowDeleted {
                add {
                    this.u += value;
                }
                remove {
                    this.u -= value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddProduct_CategoriesRow(CrmDemoDataSet.Product_CategoriesRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CrmDemoDataSet.Product_CategoriesRow AddProduct_CategoriesRow(int CategoryID, string CategoryName, CrmDemoDataSet.Product_CategoriesRow parentProduct_CategoriesRowByProductCategories_Parent) {
                CrmDemoDataSet.Product_CategoriesRow rowProduct_CategoriesRow = ((CrmDemoDataSet.Product_CategoriesRow)(this.NewRow()));
                rowProduct_CategoriesRow.ItemArray = new object[] {
                        CategoryID,
                        CategoryName,
                        ((parentProduct_CategoriesRowByProductCategories_Parent != null) ? parentProduct_CategoriesRowByProductCategories_Parent[0] : null)};
                this.Rows.Add(rowProduct_CategoriesRow);
                return rowProduct_CategoriesRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CrmDemoDataSet.Product_CategoriesRow FindByCategoryID(int CategoryID) {
                return ((CrmDemoDataSet.Product_CategoriesRow)(this.Rows.Find(new object[] {
                            CategoryID})));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                CrmDemoDataSet.Product_CategoriesDataTable cln = ((CrmDemoDataSet.Product_CategoriesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new Product_CategoriesDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnCategoryID = base.Columns["CategoryID"];
                this.columnCategoryName = base.Columns["CategoryName"];
                this.columnParentCategory = base.Columns["ParentCategory"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnCategoryID = new global::System.Data.DataColumn("CategoryID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCategoryID);
                this.columnCategoryName = new global::System.Data.DataColumn("CategoryName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCategoryName);
                this.columnParentCategory = new global::System.Data.DataColumn("ParentCategory", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnParentCategory);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnCategoryID}, true));
                this.columnCategoryID.AllowDBNull = false;
                this.columnCategoryID.Unique = true;

                if (Connection == null)
                {
                    Connection = new global::Devart.Data.Oracle.OracleConnection(CrmDemo.Properties.Settings.Default.crm_demoConnectionString);
                }
                SelectCommand = new Devart.Data.Oracle.OracleCommand();
                this.SelectCommand.CommandText = "select * from CRM_DEMO.\"Product Categories\"";
                SelectCommand.CommandType = System.Data.CommandType.Text;
                SelectCommand.Connection = Connection;
                InsertCommand = new Devart.Data.Oracle.OracleCommand();
                this.InsertCommand.CommandText = "INSERT INTO \"CRM_DEMO\".\"Product Categories\" (\"CategoryID\", \"CategoryName\", " +
                    "\"ParentCategory\") VALUES (:CategoryID, :CategoryName, :ParentCategory)";
                InsertCommand.CommandType = System.Data.CommandType.Text;
                InsertCommand.Connection = Connection;
                Devart.Data.Oracle.OracleParameter param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                InsertCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CategoryName";
                param.Size = 0;
                param.SourceColumn = "CategoryName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                InsertCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "ParentCategory";
                param.Size = 0;
                param.SourceColumn = "ParentCategory";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                InsertCommand.Parameters.Add(param);
                UpdateCommand = new Devart.Data.Oracle.OracleCommand();
                this.UpdateCommand.CommandText = @"UPDATE ""CRM_DEMO"".""Product Categories"" SET ""CategoryID"" = :CategoryID, ""CategoryName"" = :CategoryName, ""ParentCategory"" = :ParentCategory WHERE ((""CategoryID"" = :Original_CategoryID) AND ((:IsNull_CategoryName = 1 AND ""CategoryName"" IS NULL) OR (""CategoryName"" = :Original_CategoryName)) AND ((:IsNull_ParentCategory = 1 AND ""ParentCategory"" IS NULL) OR (""ParentCategory"" = :Original_ParentCategory)))";
                UpdateCommand.CommandType = System.Data.CommandType.Text;
                UpdateCommand.Connection = Connection;
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CategoryName";
                param.Size = 0;
                param.SourceColumn = "CategoryName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "ParentCategory";
                param.Size = 0;
                param.SourceColumn = "ParentCategory";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_CategoryName";
                param.Size = 0;
                param.SourceColumn = "CategoryName";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CategoryName";
                param.Size = 0;
                param.SourceColumn = "CategoryName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_ParentCategory";
                param.Size = 0;
                param.SourceColumn = "ParentCategory";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                UpdateCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_ParentCategory";
                param.Size = 0;
                param.SourceColumn = "ParentCategory";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                UpdateCommand.Parameters.Add(param);
                DeleteCommand = new Devart.Data.Oracle.OracleCommand();
                this.DeleteCommand.CommandText = "DELETE FROM \"CRM_DEMO\".\"Product Categories\" WHERE ((\"CategoryID\" = :Original_" +
                    "CategoryID) AND ((:IsNull_CategoryName = 1 AND \"CategoryName\" IS NULL) OR (\"CategoryNam" +
                    "e\" = :Original_CategoryName)) AND ((:IsNull_ParentCategory = 1 AND \"ParentCateg" +
                    "ory\" IS NULL) OR (\"ParentCategory\" = :Original_ParentCategory)))";
                DeleteCommand.CommandType = System.Data.CommandType.Text;
                DeleteCommand.Connection = Connection;
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CategoryID";
                param.Size = 0;
                param.SourceColumn = "CategoryID";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                DeleteCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_CategoryName";
                param.Size = 0;
                param.SourceColumn = "CategoryName";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                DeleteCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.String;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CategoryName";
                param.Size = 0;
                param.SourceColumn = "CategoryName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                DeleteCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_ParentCategory";
                param.Size = 0;
                param.SourceColumn = "ParentCategory";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                DeleteCommand.Parameters.Add(param);
                param = new Devart.Data.Oracle.OracleParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_ParentCategory";
                param.Size = 0;
                param.SourceColumn = "ParentCategory";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                DeleteCommand.Parameters.Add(param);
                this.TableMapping.DataSetTable = "Product Categories";
                this.TableMapping.SourceTable = "SourceTable1";
                this.TableMapping.ColumnMappings.Add("CategoryID", "CategoryID");
                this.TableMapping.ColumnMappings.Add("CategoryName", "CategoryName");
                this.TableMapping.ColumnMappings.Add("ParentCategory", "ParentCategory");
                this.CachedUpdates = true;
                this.FetchAll = false;
                this.MaxRecords = 0;
                this.NonBlocking = false;
                this.QueryRecordCount = false;
                this.Quoted = false;
                this.ReturnProviderSpecificTypes = false;
                this.StartRecord = 0;
                this.UpdatingTable = "";
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CrmDemoDataSet.Product_CategoriesRow NewProduct_CategoriesRow() {
                return ((CrmDemoDataSet.Product_CategoriesRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new Product_CategoriesRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(CrmDemoDataSet.Product_CategoriesRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.s != null)) {
                    this.s(this, new Product_CategoriesRowChangeEvent(((CrmDemoDataSet.Product_CategoriesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.r != null)) {
                    this.r(this, new Product_CategoriesRowChangeEvent(((CrmDemoDataSet.Product_CategoriesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.u != null)) {
                    this.u(this, new Product_CategoriesRowChangeEvent(((CrmDemoDataSet.Product_CategoriesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.t != null)) {
                    this.t(this, new Product_CategoriesRowChangeEvent(((CrmDemoDataSet.Product_CategoriesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void RemoveProduct_CategoriesRow(CrmDemoDataSet.Product_CategoriesRow row) {
                this.Rows.Remove(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                CrmDemoDataSet ds = new CrmDemoDataSet();
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "Product_CategoriesDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void CreateColumns() {
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeSelectCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeInsertCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeUpdateCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeDeleteCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeConnection() {
                return false;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeOwner() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeTableName() {
                return false;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeName() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeColumns() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeConstraints() {
                return false;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private bool ShouldSerializeTableMapping() {
                return false;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        public partial class Product_CategoriesRow : global::System.Data.DataRow {
            
            private Product_CategoriesDataTable tableProduct_Categories;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Product_CategoriesRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableProduct_Categories = ((Product_CategoriesDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CategoryID {
                get {
                    return ((int)(this[this.tableProduct_Categories.CategoryIDColumn]));
                }
                set {
                    this[this.tableProduct_Categories.CategoryIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CategoryName {
                get {
                    try {
                        return ((string)(this[this.tableProduct_Categories.CategoryNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProduct_Categories.CategoryNameColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int ParentCategory {
                get {
                    try {
                        return ((int)(this[this.tableProduct_Categories.ParentCategoryColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProduct_Categories.ParentCategoryColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Product_CategoriesRow Product_CategoriesRowParent {
                get {
                    return ((Product_CategoriesRow)(this.GetParentRow(this.Table.ParentRelations["ProductCategories_Parent"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["ProductCategories_Parent"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCategoryNameNull() {
                return this.IsNull(this.tableProduct_Categories.CategoryNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCategoryNameNull() {
                this[this.tableProduct_Categories.CategoryNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsParentCategoryNull() {
                return this.IsNull(this.tableProduct_Categories.ParentCategoryColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetParentCategoryNull() {
                this[this.tableProduct_Categories.ParentCategoryColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ProductsRow[] GetProductsRows() {
                return ((ProductsRow[])(this.GetChildRows(this.Table.ChildRelations["Products_Category"])));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Product_CategoriesRow[] GetProduct_CategoriesRows() {
                return ((Product_CategoriesRow[])(this.GetChildRows(this.Table.ChildRelations["ProductCategories_Parent"])));
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        public class Product_CategoriesRowChangeEvent : global::System.EventArgs {
            
            private Product_CategoriesRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Product_CategoriesRowChangeEvent(Product_CategoriesRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Product_CategoriesRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}
