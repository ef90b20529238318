using System;
using System.Linq;
using Devart.Data.Oracle;
using Devart.SSIS.Oracle;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P015Ssis
{
  /// <summary>015's SSIS components driven through the stand-in data flow (stubs/Ssis).</summary>
  public class SsisComponentTests
  {
    private static ConnectionManager AddOracleManager(DataFlow flow, string connectionString)
    {
      OracleConnectionManager manager = new OracleConnectionManager();
      manager.ConnectionString = connectionString;
      return flow.Package.Connections.Add("Oracle", manager);
    }

    [Fact]
    public void SourceMetadataIsCheckedStepByStepBeforeItConnects()
    {
      DataFlow flow = new DataFlow();
      ComponentMetaData source = (ComponentMetaData)flow.Add(new OracleSource());
      CManagedComponentWrapper design = source.Instantiate();
      Assert.Equal("Source Output", source.OutputCollection[0].Name);
      Assert.Equal("OracleConnection", source.RuntimeConnectionCollection[0].Name);
      Assert.Equal(30, source.CustomPropertyCollection["CommandTimeout"].Value);

      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Contains("No ConnectionManager specified.", source.Errors.Last());

      ConnectionManager manager = AddOracleManager(flow, "Server=127.0.0.1;Port=1;User Id=scott;Password=tiger;Direct=true;SID=orcl");
      source.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.GetExtendedInterface(manager);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Contains("The SQL statement is not specified.", source.Errors.Last());

      design.SetComponentProperty("SelectStatement", "SELECT ID FROM T");
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());

      // The manager's creation name passes the type check; the refused open is what fails.
      Exception ex = Assert.ThrowsAny<Exception>(() => design.AcquireConnections(null));
      Assert.StartsWith("An error occurred with the following error message", ex.Message);
      ReinitializeLeavesColumnsWhenOffline(design, source);
    }

    private static void ReinitializeLeavesColumnsWhenOffline(CManagedComponentWrapper design, ComponentMetaData source)
    {
      design.ReinitializeMetaData();
      Assert.Equal(0, source.OutputCollection[0].OutputColumnCollection.Count);
    }

    [Fact]
    public void ConnectionManagerKeepsPasswordOutOfItsStringButConnectsWithIt()
    {
      OracleConnectionManager manager = new OracleConnectionManager();
      manager.ConnectionString = "Server=db1;User Id=scott;Password=tiger;Direct=true;SID=orcl";
      Assert.DoesNotContain("tiger", manager.ConnectionString);
      OracleConnection connection = (OracleConnection)manager.AcquireConnection(null);
      Assert.Equal("tiger", connection.Password);
      Assert.Equal("db1", manager.Server);

      System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
      manager.SaveToXML(doc, null);
      OracleConnectionManager loaded = new OracleConnectionManager();
      loaded.LoadFromXML(doc.DocumentElement, null);
      Assert.Equal("tiger", ((OracleConnection)loaded.AcquireConnection(null)).Password);
      Assert.Equal("1", doc.DocumentElement.SelectSingleNode("Password").Attributes["Sensitive"].Value);
      Assert.Throws<Exception>(() => loaded.LoadFromXML(doc.CreateElement("Other"), null));
    }

    [Fact]
    public void LookupTakesUpstreamColumnsAndChecksItsSettingsInOrder()
    {
      DataFlow flow = new DataFlow();
      ComponentMetaData source = (ComponentMetaData)flow.Add(new OracleSource());
      IDTSOutputColumn100 deptno = source.OutputCollection[0].OutputColumnCollection.New();
      deptno.Name = "DEPTNO";
      deptno.SetDataTypeProperties(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NUMERIC, 0, 4, 0, 0);
      ComponentMetaData lookup = (ComponentMetaData)flow.Add(new OracleLookup());
      Assert.Equal(new[] { "Lookup Match Output", "Lookup No Match Output", "Lookup Error Output" },
        lookup.OutputCollection.Cast<IDTSOutput100>().Select(o => o.Name));
      IDTSInput100 input = lookup.InputCollection[0];
      flow.Connect(source.OutputCollection[0], input);
      CManagedComponentWrapper design = lookup.Instantiate();

      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Contains("No ConnectionManager specified.", lookup.Errors.Last());
      lookup.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.GetExtendedInterface(AddOracleManager(flow, "Server=db1;User Id=scott;Password=tiger"));
      design.Validate();
      Assert.Contains("Lookup object is not specified.", lookup.Errors.Last());
      design.SetComponentProperty("Lookup Object", "DEPT");
      design.Validate();
      Assert.Contains("The number of input columns", lookup.Errors.Last());

      IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
      IDTSInputColumn100 column = design.SetUsageType(input.ID, virtualInput, deptno.LineageID, DTSUsageType.UT_READONLY);
      design.SetInputColumnProperty(input.ID, column.ID, "ReferenceColumn", "DEPTNO");
      Assert.Equal("DEPTNO", column.Name);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Contains("The number of output columns", lookup.Errors.Last());

      // A column that left the upstream output makes the input stale.
      source.OutputCollection[0].OutputColumnCollection.RemoveObjectByID(deptno.ID);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
    }

    [Fact]
    public void DestinationChecksTableColumnsAndTheirMappingInOrder()
    {
      DataFlow flow = new DataFlow();
      ComponentMetaData source = (ComponentMetaData)flow.Add(new OracleSource());
      IDTSOutputColumn100 ename = source.OutputCollection[0].OutputColumnCollection.New();
      ename.Name = "ENAME";
      ename.SetDataTypeProperties(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_WSTR, 10, 0, 0, 0);
      ComponentMetaData destination = (ComponentMetaData)flow.Add(new OracleDestination());
      Assert.Equal(new[] { "Error Output", "Output" }, destination.OutputCollection.Cast<IDTSOutput100>().Select(o => o.Name));
      Assert.Equal(Devart.SSIS.Common.DestinationOperation.BulkInsert, destination.CustomPropertyCollection["Operation"].Value);
      IDTSInput100 input = destination.InputCollection[0];
      flow.Connect(source.OutputCollection[0], input);
      CManagedComponentWrapper design = destination.Instantiate();

      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Contains("The name of the database object is not specified.", destination.Errors.Last());
      design.SetComponentProperty("TableName", "EMP");
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Contains("external metadata columns", destination.Errors.Last());
      IDTSExternalMetadataColumn100 external = input.ExternalMetadataColumnCollection.New();
      external.Name = "ENAME";
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Contains("The number of input columns", destination.Errors.Last());

      // An input column that points at no external column is a stale mapping; mapped, the input is valid.
      IDTSInputColumn100 column = design.SetUsageType(input.ID, input.GetVirtualInput(), ename.LineageID, DTSUsageType.UT_READONLY);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Contains("is mapped to an external metadata column that does not exist.", destination.Errors.Last());
      column.ExternalMetadataColumnID = external.ID;
      Assert.Equal(DTSValidationStatus.VS_ISVALID, design.Validate());
    }
  }
}
