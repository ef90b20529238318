using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// An OracleDataTable over an object table, bound as a form binds it (through its OracleDataSet's
  /// list, and the object column's): the object's attributes are the column's bindable properties,
  /// and an edit made through them is written back by Update; with objects not kept the table's own
  /// properties are the attributes, dotted, and with objects flattened each is a column whose edits
  /// are written back. A VARRAY column's elements show the way an object's attributes do.
  /// </summary>
  public class OracleDataTableObjectTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public OracleDataTableObjectTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ObjectAttributesAreBindableAndAnEditIsWrittenBack()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TYPE TADDR AS OBJECT (CITY VARCHAR2(20), STREET VARCHAR2(30))", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TYPE TPERSON AS OBJECT (ID NUMBER(5), NAME VARCHAR2(20), ADDR TADDR)", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TABLE PEOPLE OF TPERSON", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO PEOPLE VALUES (1, 'Ann', TADDR('Oslo', 'Main St'))", connection).ExecuteNonQuery();

        OracleDataTable table = new OracleDataTable("SELECT ID, NAME, ADDR FROM PEOPLE", connection);
        table.TableName = "PEOPLE";
        table.UpdatingKeyFields = "ID";
        OracleDataSet dataSet = new OracleDataSet();
        dataSet.Tables.Add(table);
        table.Open();

        // What binding to (dataSet, "PEOPLE.ADDR") asks of the set's list (ListBindingHelper.GetListItemProperties on .NET; Mono's does not implement it).
        ITypedList sets = (ITypedList)((IListSource)dataSet).GetList();
        PropertyDescriptor peopleProperty = sets.GetItemProperties(null)["PEOPLE"];
        PropertyDescriptor addressProperty = sets.GetItemProperties(new[] { peopleProperty })["ADDR"];
        PropertyDescriptorCollection attributes = sets.GetItemProperties(new[] { peopleProperty, addressProperty });
        Assert.Equal(new[] { "CITY", "STREET" }, attributes.Cast<PropertyDescriptor>().Select(p => p.Name));
        IEditableObject row = (IEditableObject)((IList)ListBindingHelper.GetList(dataSet, "PEOPLE"))[0];
        IEditableObject address = (IEditableObject)((IList)addressProperty.GetValue(row))[0];
        Assert.Equal("Oslo", attributes["CITY"].GetValue(address));

        address.BeginEdit();
        attributes["CITY"].SetValue(address, "Bergen");
        address.EndEdit();
        row.EndEdit();
        Assert.Equal(DataRowState.Modified, table.Rows[0].RowState);
        Assert.Equal(1, table.Update());

        using (OracleDataReader reader = new OracleCommand("SELECT ADDR FROM PEOPLE", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          OracleObject stored = (OracleObject)reader.GetValue(0);
          Assert.Equal(new object[] { "Bergen", "Main St" }, new[] { stored["CITY"], stored["STREET"] });
        }
      }
    }

    [Fact]
    public void AVarrayColumnShowsItsElementsAndAnEditedElementIsWrittenBack()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TYPE TMARKS AS VARRAY(10) OF NUMBER", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TABLE PUPILS (ID NUMBER(5) PRIMARY KEY, MARKS TMARKS)", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO PUPILS VALUES (1, TMARKS(4, 5, 3))", connection).ExecuteNonQuery();

        OracleDataTable table = new OracleDataTable("SELECT ID, MARKS FROM PUPILS", connection);
        table.TableName = "PUPILS";
        OracleDataSet dataSet = new OracleDataSet();
        dataSet.Tables.Add(table);
        table.Open();

        ITypedList sets = (ITypedList)((IListSource)dataSet).GetList();
        PropertyDescriptor pupilsProperty = sets.GetItemProperties(null)["PUPILS"];
        PropertyDescriptor marksProperty = sets.GetItemProperties(new[] { pupilsProperty })["MARKS"];
        PropertyDescriptor element = sets.GetItemProperties(new[] { pupilsProperty, marksProperty })[0];
        IEditableObject row = (IEditableObject)((IList)ListBindingHelper.GetList(dataSet, "PUPILS"))[0];
        IList marks = (IList)marksProperty.GetValue(row);
        Assert.Equal(new object[] { 4m, 5m, 3m }, marks.Cast<object>().Select(m => element.GetValue(m)));

        IEditableObject second = (IEditableObject)marks[1];
        second.BeginEdit();
        element.SetValue(second, 2m);
        second.EndEdit();
        row.EndEdit();
        Assert.Equal(1, table.Update());

        using (OracleDataReader reader = new OracleCommand("SELECT MARKS FROM PUPILS", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 4m, 2m, 3m }, ((OracleArray)reader.GetValue(0)).Cast<object>());
        }
      }
    }

    [Fact]
    public void WithObjectsNotKeptTheColumnShowsDottedAttributesThatWriteBack()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TYPE TSPOT AS OBJECT (X NUMBER, LABEL VARCHAR2(10))", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TABLE SPOTS (ID NUMBER(5) PRIMARY KEY, AT TSPOT)", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO SPOTS VALUES (4, TSPOT(2, 'gate'))", connection).ExecuteNonQuery();

        OracleDataTable table = new OracleDataTable("SELECT ID, AT FROM SPOTS", connection);
        table.SetPreserveObjects(false);
        table.Open();
        PropertyDescriptorCollection properties = table.GetItemProperties(null);
        Assert.Equal(new[] { "ID", "AT.X", "AT.LABEL" }, properties.Cast<PropertyDescriptor>().Select(p => p.Name));
        object row = ((IList)((IListSource)table).GetList())[0];
        Assert.Equal("gate", properties["AT.LABEL"].GetValue(row));

        properties["AT.LABEL"].SetValue(row, "door");
        ((IEditableObject)row).EndEdit();
        Assert.Equal(1, table.Update());
        using (OracleDataReader reader = new OracleCommand("SELECT AT FROM SPOTS", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 2m, "door" }, new[] { ((OracleObject)reader.GetValue(0))["X"], ((OracleObject)reader.GetValue(0))["LABEL"] });
        }
      }
    }

    [Fact]
    public void WithObjectsFlattenedAnAttributeColumnsEditIsWrittenBack()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TYPE TMARK AS OBJECT (X NUMBER, LABEL VARCHAR2(10))", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TABLE MARKS (ID NUMBER(5) PRIMARY KEY, AT TMARK)", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO MARKS VALUES (1, TMARK(1, 'gate'))", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO MARKS VALUES (2, TMARK(2, 'well'))", connection).ExecuteNonQuery();

        OracleDataTable table = new OracleDataTable("SELECT ID, AT FROM MARKS ORDER BY ID", connection);
        table.SetPreserveObjects(false);
        table.SetFlattenObjects(true);
        table.Open();
        // The object column is null as read (its values are in AT.X and AT.LABEL): the UPDATE does not compare it.
        table.Rows[0]["AT.LABEL"] = "door";
        table.Rows[1]["AT.X"] = 20m;
        Assert.Equal(2, table.Update());
        using (OracleDataReader reader = new OracleCommand("SELECT AT FROM MARKS ORDER BY ID", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 1m, "door" }, new[] { ((OracleObject)reader.GetValue(0))["X"], ((OracleObject)reader.GetValue(0))["LABEL"] });
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 20m, "well" }, new[] { ((OracleObject)reader.GetValue(0))["X"], ((OracleObject)reader.GetValue(0))["LABEL"] });
        }
      }
    }
  }
}
