namespace CrmDemo {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing.Design;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.CodeDom.Compiler;

    using Devart.Common;
    using Devart.Data.Oracle;


    [GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
    [Serializable()]
    [ToolboxItem(true)]
    [HelpKeywordAttribute("vs.data.DataSet")]
    [XmlRoot("CrmDemoDataSet")]
    [XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    public partial class CrmDemoDataSet : OracleDataSet {
        
        private CompanyDataTable tableCompany;
        
        private Order_DetailsDataTable tableOrder_Details;
        
        private OrdersDataTable tableOrders;
        
        private Person_ContactDataTable tablePerson_Contact;
        
        private Product_CategoriesDataTable tableProduct_Categories;
        
        private ProductsDataTable tableProducts;

        private DataRelation relationProducts_Category;

        private DataRelation relationProductCategories_Parent;

        private DataRelation relationPersonContact_Company;

        private DataRelation relationOrders_Company;

        private DataRelation relationOrders_Contact;

        private DataRelation relationOrders_ShipCompany;

        private DataRelation relationOrderDetails_Order;

        private DataRelation relationOrderDetails_Product;

        private DataRelation relationCompany_PrimaryContact;

        private SchemaSerializationMode _schemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;

        [DebuggerNonUserCode()]
        public CrmDemoDataSet() {            
            BeginInit();
            this.InitClass();
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            base.Relations.CollectionChanged += schemaChangedHandler;
            EndInit();
        }

        [DebuggerNonUserCode()]
        protected CrmDemoDataSet(SerializationInfo info, StreamingContext context) : 
                base(info, context, false) {
            if ((this.IsBinarySerialized(info, context) == true)) {                
                this.InitVars(false);
                CollectionChangeEventHandler schemaChangedHandler1 = new CollectionChangeEventHandler(this.SchemaChanged);
                this.Tables.CollectionChanged += schemaChangedHandler1;
                this.Relations.CollectionChanged += schemaChangedHandler1;
                return;
            }
            string strSchema = ((string)(info.GetValue("XmlSchema", typeof(string))));
            XmlTextReader schemaReader = new XmlTextReader(new System.IO.StringReader(strSchema));
            schemaReader.XmlResolver = null;
            if ((this.DetermineSchemaSerializationMode(info, context) == System.Data.SchemaSerializationMode.IncludeSchema)) {
                OracleDataSet ds = new OracleDataSet();
                ds.ReadXmlSchema(schemaReader);
                if ((ds.Tables["Company"] != null)) {
                    base.Tables.Add(new CompanyDataTable(((OracleDataTable)(ds.Tables["Company"]))));
                }
                if ((ds.Tables["Order Details"] != null)) {
                    base.Tables.Add(new Order_DetailsDataTable(((OracleDataTable)(ds.Tables["Order Details"]))));
                }
                if ((ds.Tables["Orders"] != null)) {
                    base.Tables.Add(new OrdersDataTable(((OracleDataTable)(ds.Tables["Orders"]))));
                }
                if ((ds.Tables["Person Contact"] != null)) {
                    base.Tables.Add(new Person_ContactDataTable(((OracleDataTable)(ds.Tables["Person Contact"]))));
                }
                if ((ds.Tables["Product Categories"] != null)) {
                    base.Tables.Add(new Product_CategoriesDataTable(((OracleDataTable)(ds.Tables["Product Categories"]))));
                }
                if ((ds.Tables["Products"] != null)) {
                    base.Tables.Add(new ProductsDataTable(((OracleDataTable)(ds.Tables["Products"]))));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXmlSchema(schemaReader);
            }
            this.GetSerializationData(info, context);
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }

        [DebuggerNonUserCode()]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.DefaultValue(System.Data.SchemaSerializationMode.IncludeSchema)]
        public override System.Data.SchemaSerializationMode SchemaSerializationMode {
            get {
                return _schemaSerializationMode;
            }
            set {
                _schemaSerializationMode = value;
            }
        }
        
        [DebuggerNonUserCode()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataTableCollection Tables {
            get {
                return base.Tables;
            }
        }
        
        [DebuggerNonUserCode()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataRelationCollection Relations {
            get {
                return base.Relations;
            }
        }
        
        [DebuggerNonUserCode()]
        [Category("Tables")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CompanyDataTable Company {
            get {
                return this.tableCompany;
            }
        }
        
        [DebuggerNonUserCode()]
        [Category("Tables")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Order_DetailsDataTable Order_Details {
            get {
                return this.tableOrder_Details;
            }
        }
        
        [DebuggerNonUserCode()]
        [Category("Tables")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OrdersDataTable Orders {
            get {
                return this.tableOrders;
            }
        }
        
        [DebuggerNonUserCode()]
        [Category("Tables")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Person_ContactDataTable Person_Contact {
            get {
                return this.tablePerson_Contact;
            }
        }
        
        [DebuggerNonUserCode()]
        [Category("Tables")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Product_CategoriesDataTable Product_Categories {
            get {
                return this.tableProduct_Categories;
            }
        }
        
        [DebuggerNonUserCode()]
        [Category("Tables")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ProductsDataTable Products {
            get {
                return this.tableProducts;
            }
        }
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new OracleConnection Connection {
            get {
                return base.Connection;
            }
            set {
                base.Connection = value;
            }
        }
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new string Prefix {
            get {
                return base.Prefix;
            }
            set {
                base.Prefix = value;
            }
        }
        
        [DebuggerNonUserCode()]
        protected override void InitializeDerivedDataSet() {
            BeginInit();
            this.InitClass();
            EndInit();
        }
        
        [DebuggerNonUserCode()]
        public override System.Data.DataSet Clone() {
            CrmDemoDataSet cln = ((CrmDemoDataSet)(base.Clone()));
            cln.InitVars();
            cln.SchemaSerializationMode = this.SchemaSerializationMode;
            return cln;
        }
        
        [DebuggerNonUserCode()]
        protected override bool ShouldSerializeTables() {
            return false;
        }
        
        [DebuggerNonUserCode()]
        protected override bool ShouldSerializeRelations() {
            return false;
        }
        
        [DebuggerNonUserCode()]
        protected override void ReadXmlSerializable(XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                OracleDataSet ds = new OracleDataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["Company"] != null)) {
                    base.Tables.Add(new CompanyDataTable(((OracleDataTable)(ds.Tables["Company"]))));
                }
                if ((ds.Tables["Order Details"] != null)) {
                    base.Tables.Add(new Order_DetailsDataTable(((OracleDataTable)(ds.Tables["Order Details"]))));
                }
                if ((ds.Tables["Orders"] != null)) {
                    base.Tables.Add(new OrdersDataTable(((OracleDataTable)(ds.Tables["Orders"]))));
                }
                if ((ds.Tables["Person Contact"] != null)) {
                    base.Tables.Add(new Person_ContactDataTable(((OracleDataTable)(ds.Tables["Person Contact"]))));
                }
                if ((ds.Tables["Product Categories"] != null)) {
                    base.Tables.Add(new Product_CategoriesDataTable(((OracleDataTable)(ds.Tables["Product Categories"]))));
                }
                if ((ds.Tables["Products"] != null)) {
                    base.Tables.Add(new ProductsDataTable(((OracleDataTable)(ds.Tables["Products"]))));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }        
        
        [DebuggerNonUserCode()]
        protected override XmlSchema GetSchemaSerializable() {
            MemoryStream stream = new MemoryStream();
            WriteXmlSchema(new XmlTextWriter(stream, null));
            stream.Position = 0;
            return XmlSchema.Read(new XmlTextReader(stream), null);
        }
        
        [DebuggerNonUserCode()]
        internal void InitVars() {
            this.InitVars(true);
        }
        
        [DebuggerNonUserCode()]
        internal void InitVars(bool initTable) {
            this.tableCompany = ((CompanyDataTable)(base.Tables["Company"]));
            if ((initTable == true)) {
                if ((this.tableCompany != null)) {
                    this.tableCompany.InitVars();
                }
            }
            this.tableOrder_Details = ((Order_DetailsDataTable)(base.Tables["Order Details"]));
            if ((initTable == true)) {
                if ((this.tableOrder_Details != null)) {
                    this.tableOrder_Details.InitVars();
                }
            }
            this.tableOrders = ((OrdersDataTable)(base.Tables["Orders"]));
            if ((initTable == true)) {
                if ((this.tableOrders != null)) {
                    this.tableOrders.InitVars();
                }
            }
            this.tablePerson_Contact = ((Person_ContactDataTable)(base.Tables["Person Contact"]));
            if ((initTable == true)) {
                if ((this.tablePerson_Contact != null)) {
                    this.tablePerson_Contact.InitVars();
                }
            }
            this.tableProduct_Categories = ((Product_CategoriesDataTable)(base.Tables["Product Categories"]));
            if ((initTable == true)) {
                if ((this.tableProduct_Categories != null)) {
                    this.tableProduct_Categories.InitVars();
                }
            }
            this.tableProducts = ((ProductsDataTable)(base.Tables["Products"]));
            if ((initTable == true)) {
                if ((this.tableProducts != null)) {
                    this.tableProducts.InitVars();
                }
            }
            this.relationProducts_Category = this.Relations["Products_Category"];
            this.relationProductCategories_Parent = this.Relations["ProductCategories_Parent"];
            this.relationPersonContact_Company = this.Relations["PersonContact_Company"];
            this.relationOrders_Company = this.Relations["Orders_Company"];
            this.relationOrders_Contact = this.Relations["Orders_Contact"];
            this.relationOrders_ShipCompany = this.Relations["Orders_ShipCompany"];
            this.relationOrderDetails_Order = this.Relations["OrderDetails_Order"];
            this.relationOrderDetails_Product = this.Relations["OrderDetails_Product"];
            this.relationCompany_PrimaryContact = this.Relations["Company_PrimaryContact"];
        }
        
        [DebuggerNonUserCode()]
        private void InitClass() {
            this.DataSetName = "CrmDemoDataSet";
            this.Prefix = "";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            this.Connection = new OracleConnection(global::CrmDemo.Properties.Settings.Default.crm_demoConnectionString);
            this.tableCompany = new CompanyDataTable(Connection);
            base.Tables.Add(this.tableCompany);
            this.tableOrder_Details = new Order_DetailsDataTable(Connection);
            base.Tables.Add(this.tableOrder_Details);
            this.tableOrders = new OrdersDataTable(Connection);
            base.Tables.Add(this.tableOrders);
            this.tablePerson_Contact = new Person_ContactDataTable(Connection);
            base.Tables.Add(this.tablePerson_Contact);
            this.tableProduct_Categories = new Product_CategoriesDataTable(Connection);
            base.Tables.Add(this.tableProduct_Categories);
            this.tableProducts = new ProductsDataTable(Connection);
            base.Tables.Add(this.tableProducts);
            ForeignKeyConstraint fkc;
            fkc = new ForeignKeyConstraint("Company_PrimaryContact", new DataColumn[] {
                        this.tablePerson_Contact.ContactIDColumn}, new DataColumn[] {
                        this.tableCompany.PrimaryContactColumn});
            this.tableCompany.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("OrderDetails_Order", new DataColumn[] {
                        this.tableOrders.OrderIDColumn}, new DataColumn[] {
                        this.tableOrder_Details.OrderIDColumn});
            this.tableOrder_Details.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("OrderDetails_Product", new DataColumn[] {
                        this.tableProducts.ProductIDColumn}, new DataColumn[] {
                        this.tableOrder_Details.ProductIDColumn});
            this.tableOrder_Details.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("Orders_Company", new DataColumn[] {
                        this.tableCompany.CompanyIDColumn}, new DataColumn[] {
                        this.tableOrders.CompanyIDColumn});
            this.tableOrders.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("Orders_Contact", new DataColumn[] {
                        this.tablePerson_Contact.ContactIDColumn}, new DataColumn[] {
                        this.tableOrders.ContactIDColumn});
            this.tableOrders.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("Orders_ShipCompany", new DataColumn[] {
                        this.tableCompany.CompanyIDColumn}, new DataColumn[] {
                        this.tableOrders.ShipCompanyIDColumn});
            this.tableOrders.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("PersonContact_Company", new DataColumn[] {
                        this.tableCompany.CompanyIDColumn}, new DataColumn[] {
                        this.tablePerson_Contact.CompanyIDColumn});
            this.tablePerson_Contact.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("ProductCategories_Parent", new DataColumn[] {
                        this.tableProduct_Categories.CategoryIDColumn}, new DataColumn[] {
                        this.tableProduct_Categories.ParentCategoryColumn});
            this.tableProduct_Categories.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            fkc = new ForeignKeyConstraint("Products_Category", new DataColumn[] {
                        this.tableProduct_Categories.CategoryIDColumn}, new DataColumn[] {
                        this.tableProducts.CategoryIDColumn});
            this.tableProducts.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            fkc.DeleteRule = Rule.None;
            fkc.UpdateRule = Rule.None;
            this.relationProducts_Category = new DataRelation("Products_Category", new DataColumn[] {
                        this.tableProduct_Categories.CategoryIDColumn}, new DataColumn[] {
                        this.tableProducts.CategoryIDColumn}, false);
            this.Relations.Add(this.relationProducts_Category);
            this.relationProductCategories_Parent = new DataRelation("ProductCategories_Parent", new DataColumn[] {
                        this.tableProduct_Categories.CategoryIDColumn}, new DataColumn[] {
                        this.tableProduct_Categories.ParentCategoryColumn}, false);
            this.Relations.Add(this.relationProductCategories_Parent);
            this.relationPersonContact_Company = new DataRelation("PersonContact_Company", new DataColumn[] {
                        this.tableCompany.CompanyIDColumn}, new DataColumn[] {
                        this.tablePerson_Contact.CompanyIDColumn}, false);
            this.Relations.Add(this.relationPersonContact_Company);
            this.relationOrders_Company = new DataRelation("Orders_Company", new DataColumn[] {
                        this.tableCompany.CompanyIDColumn}, new DataColumn[] {
                        this.tableOrders.CompanyIDColumn}, false);
            this.Relations.Add(this.relationOrders_Company);
            this.relationOrders_Contact = new DataRelation("Orders_Contact", new DataColumn[] {
                        this.tablePerson_Contact.ContactIDColumn}, new DataColumn[] {
                        this.tableOrders.ContactIDColumn}, false);
            this.Relations.Add(this.relationOrders_Contact);
            this.relationOrders_ShipCompany = new DataRelation("Orders_ShipCompany", new DataColumn[] {
                        this.tableCompany.CompanyIDColumn}, new DataColumn[] {
                        this.tableOrders.ShipCompanyIDColumn}, false);
            this.Relations.Add(this.relationOrders_ShipCompany);
            this.relationOrderDetails_Order = new DataRelation("OrderDetails_Order", new DataColumn[] {
                        this.tableOrders.OrderIDColumn}, new DataColumn[] {
                        this.tableOrder_Details.OrderIDColumn}, false);
            this.Relations.Add(this.relationOrderDetails_Order);
            this.relationOrderDetails_Product = new DataRelation("OrderDetails_Product", new DataColumn[] {
                        this.tableProducts.ProductIDColumn}, new DataColumn[] {
                        this.tableOrder_Details.ProductIDColumn}, false);
            this.Relations.Add(this.relationOrderDetails_Product);
            this.relationCompany_PrimaryContact = new DataRelation("Company_PrimaryContact", new DataColumn[] {
                        this.tablePerson_Contact.ContactIDColumn}, new DataColumn[] {
                        this.tableCompany.PrimaryContactColumn}, false);
            this.Relations.Add(this.relationCompany_PrimaryContact);
        }
        
        [DebuggerNonUserCode()]
        private void SchemaChanged(object sender, CollectionChangeEventArgs e) {
            if ((e.Action == CollectionChangeAction.Remove)) {
                this.InitVars();
            }
        }
        
        [DebuggerNonUserCode()]
        public static XmlSchemaComplexType GetTypedDataSetSchema(XmlSchemaSet xs) {
            CrmDemoDataSet ds = new CrmDemoDataSet();
            XmlSchemaComplexType type = new XmlSchemaComplexType();
            XmlSchemaSequence sequence = new XmlSchemaSequence();
            xs.Add(ds.GetSchemaSerializable());
            XmlSchemaAny any = new XmlSchemaAny();
            any.Namespace = ds.Namespace;
            sequence.Items.Add(any);
            type.Particle = sequence;
            return type;
        }
        
        [DebuggerNonUserCode()]
        private bool ShouldSerializeConnection() {
            return false;
        }
        
        [DebuggerNonUserCode()]
        private bool ShouldSerializePrefix() {
            return false;
        }

        [GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
        [Serializable()]
        [XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class CompanyDataTable : OracleDataTable, System.Collections.IEnumerable {
            
            private DataColumn columnCompanyID;
            
            private DataColumn columnCompanyName;
            
            private DataColumn columnPrimaryContact;

            private DataColumn columnWeb;

            private DataColumn columnEmail;

            private DataColumn columnAddressTitle;

            private DataColumn columnAddress;

            private DataColumn columnCity;

            private DataColumn columnRegion;

            private DataColumn columnPostalCode;

            private DataColumn columnCountry;

            private DataColumn columnPhone;

            private DataColumn columnFax;

            private CompanyRowChangeEventHandler companyRowChangedHandler;

            private CompanyRowChangeEventHandler companyRowChangingHandler;

            private CompanyRowChangeEventHandler companyRowDeletedHandler;

            private CompanyRowChangeEventHandler companyRowDeletingHandler;

            [DebuggerNonUserCode()]
            public CompanyDataTable() :
                    this((OracleConnection)null) {
            }
            
            [DebuggerNonUserCode()]
            public CompanyDataTable(OracleConnection connection) {
                this.TableName = "Company";
                this.Name = "Company";
                this.Connection = connection;
                BeginInit();
                this.InitClass();
                EndInit();
            }
        }
    }
}
