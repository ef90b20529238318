/*
 * Describes an Oracle object-type sample to the shared demo framework. It supplies display texts,
 * builds the sample's control on an Oracle connection, and gives the scripts that create and
 * remove the schema it reads. CreateSql must run before the control can read any rows, and DropSql
 * undoes what CreateSql builds.
 */
using System;
using System.Data;
using Devart.Data.Oracle;

namespace Samples
{
  /// <inheritdoc />
  public class ObjectDemo : Demo
  {
    /// <summary>
    /// The short text and the full text are identical strings, so the same description shows
    /// wherever the base class uses either one.
    /// </summary>
    private const string descriptionShort = "This sample project demonstrates using Oracle object types with OracleDataReader component. The sample gets an OracleObject instance from the OracleDataReader, demonstrates working with the attributes and getting attributes values.";

    private const string descriptionFull = "This sample project demonstrates using Oracle object types with OracleDataReader component. The sample gets an OracleObject instance from the OracleDataReader, demonstrates working with the attributes and getting attributes values.";

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectDemo" /> class.
    /// </summary>
    public ObjectDemo()
      : base("Object", descriptionShort, descriptionFull)
    {
    }

    /// <inheritdoc />
    protected override BaseDemoControl CreateDemoControl(IDbConnection connection)
    {
      // The direct cast throws InvalidCastException if the connection passed in is not an
      // OracleConnection, so this demo only works with Oracle connections.
      return new ObjectDemoControl((OracleConnection)connection);
    }

    /// <inheritdoc />
    public override string CreateSql
    {
      get
      {
        // Nests TAddress inside TPerson and TPerson inside TEmp, so readers meet object attributes
        // that are themselves objects. The same four sample employees are stored twice: as an
        // object column in the relational table EmpObject, and as whole rows of the object table
        // EmpTable. A lone "/" ends each CREATE TYPE and the type body, because those statements
        // contain inner semicolons. The script ends with COMMIT so the inserted rows persist.
        return "CREATE TYPE TAddress AS OBJECT (\r\n  Country VARCHAR2(30),\r\n  City VARCHAR2(30),\r\n  Street VARCHAR2(30),\r\n  Apartment NUMBER\r\n);\r\n/\r\n\r\nCREATE TYPE TPerson AS OBJECT (\r\n  Name VARCHAR2(30),\r\n  Address TAddress,\r\n  Phone VARCHAR2(20),\r\n  BirthDate DATE,\r\n\r\n  MEMBER FUNCTION getName RETURN VARCHAR2,\r\n  STATIC FUNCTION getClass RETURN VARCHAR2\r\n);\r\n/\r\n\r\nCREATE TYPE BODY TPerson\r\nas\r\n  MEMBER FUNCTION getName RETURN VARCHAR2\r\n  is\r\n  begin\r\n    return Name;\r\n  end;\r\n\r\n  STATIC FUNCTION getClass RETURN VARCHAR2\r\n  is\r\n  begin\r\n    return 'TPerson';\r\n  end;\r\nend;\r\n/\r\n\r\nCREATE TABLE EmpObject (\r\n  Code NUMBER PRIMARY KEY,\r\n  Person TPerson,\r\n  Job VARCHAR2(9),\r\n  HireDate DATE,\r\n  Sal NUMBER(7,2)\r\n);\r\n\r\nINSERT INTO EmpObject\r\n  (Code, Person, Job, HireDate, Sal)\r\nVALUES\r\n  (1, TPerson('SMITH', TAddress('UK', 'London', 'Street', 12), '4677676', To_Date('12.06.68', 'dd.mm.yy')), 'CLERK', To_Date('06.07.85', 'dd.mm.yy'), 800);\r\n\r\nINSERT INTO EmpObject\r\n  (Code, Person, Job, HireDate, Sal)\r\nVALUES\r\n  (2, TPerson('JONES', TAddress('USA', 'New York', 'Street', 418), '5689676', To_Date('19.07.65', 'dd.mm.yy')), 'MANAGER', To_Date('23.10.95', 'dd.mm.yy'), 1600);\r\n\r\nINSERT INTO EmpObject\r\n  (Code, Person, Job, HireDate, Sal)\r\nVALUES\r\n  (3, TPerson('SCOTT', TAddress('CANADA', 'Ottawa', 'Street', 26), '8990453', To_Date('01.01.70', 'dd.mm.yy')), 'PRESIDENT', To_Date('16.02.81', 'dd.mm.yy'), 5000);\r\n\r\nINSERT INTO EmpObject\r\n  (Code, Person, Job, HireDate, Sal)\r\nVALUES\r\n  (4, TPerson('MARTIN', TAddress('France', 'Paris', 'Street', 162), '14557988', To_Date('12.01.72', 'dd.mm.yy')), 'ANALYST', To_Date('16.02.90', 'dd.mm.yy'), 2300);\r\n\r\nCREATE TYPE TEmp AS OBJECT (\r\n  Person TPerson,\r\n  Job VARCHAR2(9),\r\n  HireDate DATE,\r\n  Sal NUMBER(7,2)\r\n);\r\n/\r\n\r\nCREATE TABLE EmpTable of TEmp;\r\n\r\nINSERT INTO EmpTable\r\n  (Person, Job, HireDate, Sal)\r\nVALUES\r\n  (TPerson('SMITH', TAddress('UK', 'London', 'Street', 12), '4677676', To_Date('12.06.68', 'dd.mm.yy')), 'CLERK', To_Date('06.07.85', 'dd.mm.yy'), 800);\r\n\r\nINSERT INTO EmpTable\r\n  (Person, Job, HireDate, Sal)\r\nVALUES\r\n  (TPerson('JONES', TAddress('USA', 'New York', 'Street', 418), '5689676', To_Date('19.07.65', 'dd.mm.yy')), 'MANAGER', To_Date('23.10.95', 'dd.mm.yy'), 1600);\r\n\r\nINSERT INTO EmpTable\r\n  (Person, Job, HireDate, Sal)\r\nVALUES\r\n  (TPerson('SCOTT', TAddress('CANADA', 'Ottawa', 'Street', 26), '8990453', To_Date('01.01.70', 'dd.mm.yy')), 'PRESIDENT', To_Date('16.02.81', 'dd.mm.yy'), 5000);\r\n\r\nINSERT INTO EmpTable\r\n  (Person, Job, HireDate, Sal)\r\nVALUES\r\n  (TPerson('MARTIN', TAddress('France', 'Paris', 'Street', 162), '14557988', To_Date('12.01.72', 'dd.mm.yy')), 'ANALYST', To_Date('16.02.90', 'dd.mm.yy'), 2300);\r\n\r\nCOMMIT;";
      }
    }

    /// <inheritdoc />
    public override string DropSql
    {
      get
      {
        // Drop order follows dependencies: both tables go first, then TEmp, then TPerson, then
        // TAddress. Oracle refuses to drop a type while a table or another type still uses it.
        return "DROP TABLE EmpObject;\r\n\r\nDROP TABLE EmpTable;\r\n\r\nDROP TYPE TEmp;\r\n\r\nDROP TYPE TPerson;\r\n\r\nDROP TYPE TAddress;";
      }
    }
  }
}
