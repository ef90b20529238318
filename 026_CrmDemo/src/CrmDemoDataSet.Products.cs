/*
 * Gives the Products table of an Oracle-backed dataset typed rows, typed change events and an XML
 * schema description. When a row is created, the table's NewRowFromBuilder override builds a
 * ProductsRow. That row keeps a reference to its ProductsDataTable and reads and writes each
 * column through it, casting the boxed values to int, string or double. The four row-event
 * overrides first let the base table raise its ordinary events. They then wrap the row and action
 * in a ProductsRowChangeEvent for typed listeners. GetTypedTableSchema and the ShouldSerialize
 * methods only shape how the table is described and serialized, not the row data.
 */
namespace CrmDemo {
    using System;


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class CrmDemoDataSet : global::Devart.Data.Oracle.OracleDataSet {
        
        /// <summary>
        /// Each of these handler shapes pairs the sender with a table-specific event argument, so
        /// listeners get a typed row instead of casting a plain DataRow themselves.
        /// </summary>
        public delegate void OrdersRowChangeEventHandler(object sender, OrdersRowChangeEvent e);

        public delegate void Order_DetailsRowChangeEventHandler(object sender, Order_DetailsRowChangeEvent e);

        public delegate void Person_ContactRowChangeEventHandler(object sender, Person_ContactRowChangeEvent e);

        /// <summary>
        /// This signature matches the sender and ProductsRowChangeEvent arguments that the Products
        /// table's row-event overrides pass when they invoke their handlers.
        /// </summary>
        public delegate void ProductsRowChangeEventHandler(object sender, ProductsRowChangeEvent e);

        public delegate void CompanyRowChangeEventHandler(object sender, CompanyRowChangeEvent e);

        public delegate void Product_CategoriesRowChangeEventHandler(object sender, Product_CategoriesRowChangeEvent e);

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class ProductsDataTable : global::Devart.Data.Oracle.OracleDataTable, global::System.Collections.IEnumerable {

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow NewProductsRow() {
                // The base NewRow goes through the NewRowFromBuilder override, so the cast to
                // ProductsRow succeeds; the new row stays detached until it is added to Rows.
                return ((ProductsRow)(base.NewRow()));
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // DataTable calls this hook for every row it creates, including rows made while
                // loading or merging data, which is what keeps every cast to ProductsRow in this
                // class valid.
                return new ProductsRow(builder);
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                // DataTable uses this type when it allocates arrays of its rows, so row arrays
                // this table returns can be cast to ProductsRow[].
                return typeof(ProductsRow);
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                // The base call runs first, so ordinary RowChanged subscribers see the change
                // before the typed notification, and a wrapper object is only allocated when w is
                // not null.
                base.OnRowChanged(e);
                if ((this.w != null)) {
                    // Casting e.Row cannot fail for rows this table created, because
                    // NewRowFromBuilder always returns a ProductsRow.
                    this.w(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                // RowChanging fires before the change is applied; an exception thrown by a handler
                // here propagates out of the edit, add or commit that triggered it.
                base.OnRowChanging(e);
                if ((this.v != null)) {
                    this.v(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                // By the time RowDeleted fires, the row is in the Deleted state, so a handler
                // reading its current field values through the typed properties gets a
                // DeletedRowInaccessibleException.
                base.OnRowDeleted(e);
                if ((this.y != null)) {
                    this.y(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                // RowDeleting fires while the row still has its current values, so this is the
                // last point where handlers can read fields through the typed properties.
                base.OnRowDeleting(e);
                if ((this.x != null)) {
                    this.x(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void RemoveProductsRow(ProductsRow row) {
                // Rows.Remove takes the row out of the collection entirely, unlike DataRow.Delete,
                // so no pending delete is left behind for a later update to send.
                this.Rows.Remove(row);
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                // A throwaway dataset instance is built only to obtain its serializable schema and
                // its Namespace value.
                CrmDemoDataSet ds = new CrmDemoDataSet();
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                // In the XML schema object model, decimal.MaxValue for MaxOccurs means unbounded,
                // so together with MinOccurs 0 this allows zero or more schema elements.
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                // Only MinOccurs is set here, so MaxOccurs keeps its default of 1, and exactly one
                // diffgram-namespace element is expected.
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                // This fixed value comes from the throwaway dataset, so it reflects whatever
                // Namespace the dataset's constructor assigns.
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                // The fixed type name lets a reader of the schema map the complex type back to
                // this table class.
                attribute2.FixedValue = "ProductsDataTable";
                type.Attributes.Add(attribute2);
                // The sequence is attached last, once both wildcard particles have been added to
                // it.
                type.Particle = sequence;
                return type;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void CreateColumns() {
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeSelectCommand() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeInsertCommand() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeUpdateCommand() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeDeleteCommand() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeConnection() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeOwner() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeTableName() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeName() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeColumns() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeConstraints() {
                return false;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeTableMapping() {
                return false;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        public partial class ProductsRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Set once in the constructor and never reassigned; every typed accessor reaches its
            /// column objects through this reference.
            /// </summary>
            private ProductsDataTable tableProducts;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ProductsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The base constructor has already attached the row to its table, and the cast
                // holds because only ProductsDataTable builds ProductsRow instances.
                this.tableProducts = ((ProductsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int ProductID {
                get {
                    // This cast has no try/catch, so a DBNull in this column surfaces as a plain
                    // InvalidCastException instead of a StrongTypingException.
                    return ((int)(this[this.tableProducts.ProductIDColumn]));
                }
                set {
                    this[this.tableProducts.ProductIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string ProductName {
                get {
                    // Also unguarded: a DBNull name throws InvalidCastException here rather than
                    // returning null.
                    return ((string)(this[this.tableProducts.ProductNameColumn]));
                }
                set {
                    this[this.tableProducts.ProductNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int CategoryID {
                get {
                    try {
                        // Unboxing DBNull to int throws InvalidCastException, which is rethrown
                        // below with the original as the inner exception; callers should test
                        // IsCategoryIDNull first.
                        return ((int)(this[this.tableProducts.CategoryIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    // The setter only accepts an int, so clearing the value has to go through
                    // SetCategoryIDNull.
                    this[this.tableProducts.CategoryIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string UnitName {
                get {
                    try {
                        // A DBNull is not a string, so a null unit name makes this getter throw
                        // instead of returning null.
                        return ((string)(this[this.tableProducts.UnitNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.UnitNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int UnitScale {
                get {
                    try {
                        // Reading UnitScale follows the same rule: check IsUnitScaleNull before
                        // reading, or catch StrongTypingException.
                        return ((int)(this[this.tableProducts.UnitScaleColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.UnitScaleColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int InStock {
                get {
                    try {
                        // Stock values are read as int; a DBNull in this column surfaces as a
                        // StrongTypingException.
                        return ((int)(this[this.tableProducts.InStockColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.InStockColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public double Price {
                get {
                    try {
                        // Unboxing requires the stored value to be exactly a boxed double; any
                        // other boxed type also raises InvalidCastException and is reported with
                        // the same DBNull message.
                        return ((double)(this[this.tableProducts.PriceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.PriceColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public double DiscontinuedPrice {
                get {
                    try {
                        // Same contract as Price: a stored DBNull surfaces as a
                        // StrongTypingException, so test IsDiscontinuedPriceNull first.
                        return ((double)(this[this.tableProducts.DiscontinuedPriceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.DiscontinuedPriceColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Discontinued {
                get {
                    try {
                        // The flag is exposed as an int rather than a bool, so callers compare the
                        // number themselves.
                        return ((int)(this[this.tableProducts.DiscontinuedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.DiscontinuedColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public Product_CategoriesRow Product_CategoriesRow {
                get {
                    // Looks up the relation by the name "Products_Category" in the table's parent
                    // relations; GetParentRow returns null when no parent row matches this row's
                    // key values.
                    return ((Product_CategoriesRow)(this.GetParentRow(this.Table.ParentRelations["Products_Category"])));
                }
                set {
                    // SetParentRow copies the parent's key values into this row's related columns,
                    // so assigning a category changes the row's foreign key fields.
                    this.SetParentRow(value, this.Table.ParentRelations["Products_Category"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCategoryIDNull() {
                // IsNull checks the row's current value, so it answers whether the typed getter
                // would throw because of DBNull.
                return this.IsNull(this.tableProducts.CategoryIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetCategoryIDNull() {
                // Writing DBNull goes through the normal column assignment, so it raises the
                // row-change events and is subject to the column's null rules.
                this[this.tableProducts.CategoryIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsUnitNameNull() {
                // Call this before reading UnitName to avoid the StrongTypingException.
                return this.IsNull(this.tableProducts.UnitNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetUnitNameNull() {
                // Storing DBNull, rather than an empty string, is what makes IsUnitNameNull return
                // true afterwards.
                this[this.tableProducts.UnitNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsUnitScaleNull() {
                return this.IsNull(this.tableProducts.UnitScaleColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetUnitScaleNull() {
                this[this.tableProducts.UnitScaleColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsInStockNull() {
                // Pairs with InStock: true here means its getter would throw.
                return this.IsNull(this.tableProducts.InStockColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetInStockNull() {
                this[this.tableProducts.InStockColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPriceNull() {
                return this.IsNull(this.tableProducts.PriceColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetPriceNull() {
                // Price can only be cleared this way, because the double setter cannot take a
                // null.
                this[this.tableProducts.PriceColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDiscontinuedPriceNull() {
                return this.IsNull(this.tableProducts.DiscontinuedPriceColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetDiscontinuedPriceNull() {
                this[this.tableProducts.DiscontinuedPriceColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDiscontinuedNull() {
                // Pairs with Discontinued: true here means its getter would throw.
                return this.IsNull(this.tableProducts.DiscontinuedColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetDiscontinuedNull() {
                // Storing DBNull here makes IsDiscontinuedNull return true afterwards.
                this[this.tableProducts.DiscontinuedColumn] = global::System.Convert.DBNull;
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRow[] GetOrder_DetailsRows() {
                // GetChildRows allocates its result with the child table's row type, which lets
                // the array cast to Order_DetailsRow[] succeed; the result is an empty array when
                // no detail rows reference this product.
                return ((Order_DetailsRow[])(this.GetChildRows(this.Table.ChildRelations["OrderDetails_Product"])));
            }
        }
        
        /// <summary>
        ///Represents strongly named RowChanged event arguments.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        public class ProductsRowChangeEvent : global::System.EventArgs {
            
            /// <summary>
            /// Both fields are set only by the constructor and exposed read-only, so an event
            /// instance never changes after it is raised.
            /// </summary>
            private ProductsRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRowChangeEvent(ProductsRow row, global::System.Data.DataRowAction action) {
                // The row is stored exactly as passed, with no null check; the table's overrides
                // pass e.Row cast to ProductsRow.
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow Row {
                get {
                    // During RowDeleted this row is already in the Deleted state, so its current
                    // values cannot be read through the typed properties.
                    return this.eventRow;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataRowAction Action {
                get {
                    // The action is copied from the underlying event, for example Add, Change,
                    // Delete or Commit, so handlers can branch on it.
                    return this.eventAction;
                }
            }
        }
    }
}

#pragma warning restore 1591
