namespace CrmDemo {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class CrmDemoDataSet : global::Devart.Data.Oracle.OracleDataSet
    {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class Person_ContactDataTable : global::Devart.Data.Oracle.OracleDataTable, global::System.Collections.IEnumerable
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            public CrmDemoDataSet.Person_ContactRow AddPerson_ContactRow(int ContactID, string Title, string FirstName, string MiddleName, string LastName, CrmDemoDataSet.CompanyRow parentCompanyRowByPersonContact_Company, string HomePhone, string MobilePhone, string AddressTitle, string Address, string City, string Region, string PostalCode, string Country, string Phone, string Fax) {
                CrmDemoDataSet.Person_ContactRow rowPerson_ContactRow = ((CrmDemoDataSet.Person_ContactRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        ContactID,
                        Title,
                        FirstName,
                        MiddleName,
                        LastName,
                        parentCompanyRowByPersonContact_Company[0],
                        HomePhone,
                        MobilePhone,
                        AddressTitle,
                        Address,
                        City,
                        Region,
                        PostalCode,
                        Country,
                        Phone,
                        Fax};
                rowPerson_ContactRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowPerson_ContactRow);
                return rowPerson_ContactRow;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            public CrmDemoDataSet.Person_ContactRow FindByContactID(int ContactID) {
                return ((CrmDemoDataSet.Person_ContactRow)(this.Rows.Find(new object[] {
                            ContactID})));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            public override global::System.Data.DataTable Clone() {
                CrmDemoDataSet.Person_ContactDataTable cln = ((CrmDemoDataSet.Person_ContactDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            protected override global::System.Data.DataTable CreateInstance() {
                return new CrmDemoDataSet.Person_ContactDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "10.0.0.0")]
            internal void InitVars() {
                this.columnContactID = base.Columns["ContactID"];
                this.columnTitle = base.Columns["Title"];
                this.columnFirstName = base.Columns["FirstName"];
                this.columnMiddleName = base.Columns["MiddleName"];
                this.columnLastName = base.Columns["LastName"];
                this.columnCompanyID = base.Columns["CompanyID"];
                this.columnHomePhone = base.Columns["HomePhone"];
                this.columnMobilePhone = base.Columns["MobilePhone"];
                this.columnAddressTitle = base.Columns["AddressTitle"];
                this.columnAddress = base.Columns["Address"];
                this.columnCity = base.Columns["City"];
                this.columnRegion = base.Columns["Region"];
                this.columnPostalCode = base.Columns["PostalCode"];
                this.columnCountry = base.Columns["Country"];
                this.columnPhone = base.Columns["Phone"];
                this.columnFax = base.Columns["Fax"];
            }
        }
    }
}

#pragma warning restore 1591
