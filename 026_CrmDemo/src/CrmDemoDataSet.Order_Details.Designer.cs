namespace CrmDemo {
    using System;
    
    
    public partial class CrmDemoDataSet : global::Devart.Data.Oracle.OracleDataSet {
        public partial class Order_DetailsDataTable : global::Devart.Data.Oracle.OracleDataTable, global::System.Collections.IEnumerable {

            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new Order_DetailsDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnOrderID = base.Columns["OrderID"];
                this.columnProductID = base.Columns["ProductID"];
                this.columnPrice = base.Columns["Price"];
                this.columnQuantity = base.Columns["Quantity"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private static global::Devart.Data.Oracle.OracleParameter CreateParameter(string name, global::System.Data.DbType type, string sourceColumn, global::System.Data.DataRowVersion version, bool sourceColumnNullMapping) {
                global::Devart.Data.Oracle.OracleParameter parameter = new global::Devart.Data.Oracle.OracleParameter();
                parameter.DbType = type;
                parameter.Direction = global::System.Data.ParameterDirection.Input;
                parameter.IsNullable = false;
                parameter.ParameterName = name;
                parameter.Size = 0;
                parameter.SourceColumn = sourceColumn;
                parameter.SourceColumnNullMapping = sourceColumnNullMapping;
                parameter.SourceVersion = version;
                return parameter;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                this.columnOrderID = new global::System.Data.DataColumn("OrderID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOrderID);
                this.columnProductID = new global::System.Data.DataColumn("ProductID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProductID);
                this.columnPrice = new global::System.Data.DataColumn("Price", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPrice);
                this.columnQuantity = new global::System.Data.DataColumn("Quantity", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuantity);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnOrderID,
                                this.columnProductID}, true));
                this.columnOrderID.AllowDBNull = false;
                this.columnProductID.AllowDBNull = false;
                // 
                // CreateCommands
                // 
                if ((this.Connection == null)) {
                    this.Connection = new global::Devart.Data.Oracle.OracleConnection(global::CrmDemo.Properties.Settings.Default.crm_demoConnectionString);
                }
                this.SelectCommand = new global::Devart.Data.Oracle.OracleCommand("select * from CRM_DEMO.\"Order Details\"", this.Connection);
                this.SelectCommand.CommandType = global::System.Data.CommandType.Text;

                this.InsertCommand = new global::Devart.Data.Oracle.OracleCommand(@"INSERT INTO ""CRM_DEMO"".""Order Details"" (""OrderID"", ""ProductID"", ""Price"", ""Quantity"") VALUES (:OrderID, :ProductID, :Price, :Quantity)", this.Connection);
                this.InsertCommand.CommandType = global::System.Data.CommandType.Text;
                this.InsertCommand.Parameters.Add(CreateParameter("OrderID", global::System.Data.DbType.Int32, "OrderID", global::System.Data.DataRowVersion.Current, false));
                this.InsertCommand.Parameters.Add(CreateParameter("ProductID", global::System.Data.DbType.Int32, "ProductID", global::System.Data.DataRowVersion.Current, false));
                this.InsertCommand.Parameters.Add(CreateParameter("Price", global::System.Data.DbType.Double, "Price", global::System.Data.DataRowVersion.Current, false));
                this.InsertCommand.Parameters.Add(CreateParameter("Quantity", global::System.Data.DbType.Double, "Quantity", global::System.Data.DataRowVersion.Current, false));

                this.UpdateCommand = new global::Devart.Data.Oracle.OracleCommand(@"UPDATE ""CRM_DEMO"".""Order Details"" SET ""OrderID"" = :OrderID, ""ProductID"" = :ProductID, ""Price"" = :Price, ""Quantity"" = :Quantity WHERE ((""OrderID"" = :Original_OrderID) AND (""ProductID"" = :Original_ProductID) AND ((:IsNull_Price = 1 AND ""Price"" IS NULL) OR (""Price"" = :Original_Price)) AND ((:IsNull_Quantity = 1 AND ""Quantity"" IS NULL) OR (""Quantity"" = :Original_Quantity)))", this.Connection);
                this.UpdateCommand.CommandType = global::System.Data.CommandType.Text;
                this.UpdateCommand.Parameters.Add(CreateParameter("OrderID", global::System.Data.DbType.Int32, "OrderID", global::System.Data.DataRowVersion.Current, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("ProductID", global::System.Data.DbType.Int32, "ProductID", global::System.Data.DataRowVersion.Current, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("Price", global::System.Data.DbType.Double, "Price", global::System.Data.DataRowVersion.Current, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("Quantity", global::System.Data.DbType.Double, "Quantity", global::System.Data.DataRowVersion.Current, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("Original_OrderID", global::System.Data.DbType.Int32, "OrderID", global::System.Data.DataRowVersion.Original, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("Original_ProductID", global::System.Data.DbType.Int32, "ProductID", global::System.Data.DataRowVersion.Original, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("IsNull_Price", global::System.Data.DbType.Int32, "Price", global::System.Data.DataRowVersion.Original, true));
                this.UpdateCommand.Parameters.Add(CreateParameter("Original_Price", global::System.Data.DbType.Double, "Price", global::System.Data.DataRowVersion.Original, false));
                this.UpdateCommand.Parameters.Add(CreateParameter("IsNull_Quantity", global::System.Data.DbType.Int32, "Quantity", global::System.Data.DataRowVersion.Original, true));
                this.UpdateCommand.Parameters.Add(CreateParameter("Original_Quantity", global::System.Data.DbType.Double, "Quantity", global::System.Data.DataRowVersion.Original, false));

                this.DeleteCommand = new global::Devart.Data.Oracle.OracleCommand(@"DELETE FROM ""CRM_DEMO"".""Order Details"" WHERE ((""OrderID"" = :Original_OrderID) AND (""ProductID"" = :Original_ProductID) AND ((:IsNull_Price = 1 AND ""Price"" IS NULL) OR (""Price"" = :Original_Price)) AND ((:IsNull_Quantity = 1 AND ""Quantity"" IS NULL) OR (""Quantity"" = :Original_Quantity)))", this.Connection);
                this.DeleteCommand.CommandType = global::System.Data.CommandType.Text;
                this.DeleteCommand.Parameters.Add(CreateParameter("Original_OrderID", global::System.Data.DbType.Int32, "OrderID", global::System.Data.DataRowVersion.Original, false));
                this.DeleteCommand.Parameters.Add(CreateParameter("Original_ProductID", global::System.Data.DbType.Int32, "ProductID", global::System.Data.DataRowVersion.Original, false));
                this.DeleteCommand.Parameters.Add(CreateParameter("IsNull_Price", global::System.Data.DbType.Int32, "Price", global::System.Data.DataRowVersion.Original, true));
                this.DeleteCommand.Parameters.Add(CreateParameter("Original_Price", global::System.Data.DbType.Double, "Price", global::System.Data.DataRowVersion.Original, false));
                this.DeleteCommand.Parameters.Add(CreateParameter("IsNull_Quantity", global::System.Data.DbType.Int32, "Quantity", global::System.Data.DataRowVersion.Original, true));
                this.DeleteCommand.Parameters.Add(CreateParameter("Original_Quantity", global::System.Data.DbType.Double, "Quantity", global::System.Data.DataRowVersion.Original, false));

                // 
                // TableMappings
                // 
                this.TableMapping.SourceTable = "SourceTable1";
                this.TableMapping.DataSetTable = "Order Details";
                this.TableMapping.ColumnMappings.Add("OrderID", "OrderID");
                this.TableMapping.ColumnMappings.Add("ProductID", "ProductID");
                this.TableMapping.ColumnMappings.Add("Price", "Price");
                this.TableMapping.ColumnMappings.Add("Quantity", "Quantity");

                // 
                // OracleDataAdapterProps
                // 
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
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRow NewOrder_DetailsRow() {
                return ((Order_DetailsRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new Order_DetailsRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(Order_DetailsRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.g != null)) {
                    this.g(this, new Order_DetailsRowChangeEvent(((Order_DetailsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.f != null)) {
                    this.f(this, new Order_DetailsRowChangeEvent(((Order_DetailsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.i != null)) {
                    this.i(this, new Order_DetailsRowChangeEvent(((Order_DetailsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.h != null)) {
                    this.h(this, new Order_DetailsRowChangeEvent(((Order_DetailsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void RemoveOrder_DetailsRow(Order_DetailsRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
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
                attribute2.FixedValue = "Order_DetailsDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void CreateColumns() {}

            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeSelectCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeInsertCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeUpdateCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeDeleteCommand() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeConnection() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeOwner() {
                return false;
            }

            /// <summary>
            ///Determines whether to serialize the database table name.
            ///</summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeTableName() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeName() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeColumns() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeConstraints() {
                return false;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeTableMapping() {
                return false;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        public class Order_DetailsRow : System.Data.DataRow {
            private Order_DetailsDataTable tableOrder_Details;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal Order_DetailsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableOrder_Details = ((Order_DetailsDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int OrderID {
                get {
                    return ((int)(this[this.tableOrder_Details.OrderIDColumn]));
                }
                set {
                    this[this.tableOrder_Details.OrderIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int ProductID {
                get {
                    return ((int)(this[this.tableOrder_Details.ProductIDColumn]));
                }
                set {
                    this[this.tableOrder_Details.ProductIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public double Price {
                get {
                    try {
                        return ((double)(this[this.tableOrder_Details.PriceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrder_Details.PriceColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public double Quantity {
                get {
                    try {
                        return ((double)(this[this.tableOrder_Details.QuantityColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrder_Details.QuantityColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public OrdersRow OrdersRow {
                get {
                    return ((OrdersRow)(this.GetParentRow(this.Table.ParentRelations["OrderDetails_Order"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["OrderDetails_Order"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow ProductsRow {
                get {
                    return ((ProductsRow)(this.GetParentRow(this.Table.ParentRelations["OrderDetails_Product"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["OrderDetails_Product"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPriceNull() {
                return this.IsNull(this.tableOrder_Details.PriceColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetPriceNull() {
                this[this.tableOrder_Details.PriceColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsQuantityNull() {
                return this.IsNull(this.tableOrder_Details.QuantityColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetQuantityNull() {
                this[this.tableOrder_Details.QuantityColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        public class Order_DetailsRowChangeEvent : global::System.EventArgs {
            private Order_DetailsRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRowChangeEvent(Order_DetailsRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}

#pragma warning restore 1591
