using System;
using System.Collections;
using System.Data;
using System.IO;
using Devart.Common.Design;
using Devart.Data.Design;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P016.Sample
{
  public class Orders : OracleDataSet { }
}

namespace Security.Tests.P016
{
  /// <summary>The DataSet editor's save path: the schema file it writes is found again as the typed set's schema.</summary>
  public class DataSetSaveTests
  {
    class FolderProject : IIdeProject
    {
      public string Folder;
      public string Name { get { return "Sample"; } }
      public DotNetLanguage Language { get { return DotNetLanguage.CSharp; } }
      public string DefaultNamespace { get { return "Security.Tests.P016.Sample"; } }
      public string Path { get { return System.IO.Path.Combine(Folder, "Sample.csproj"); } }
      public IEnumerable Items { get { return new object[0]; } }
      public string[] GetFiles() { return Directory.GetFiles(Folder); }
      public void AddReference(string assemblyName) { }
    }

    class Helper : IDataSetHelperService
    {
      public int Adapters = -1;
      public Type DataSetType { get { return typeof(OracleDataSet); } }
      public void PrepareAdapters(IDbDataAdapter[] adapters) { Adapters = adapters.Length; }
      public void PrepareDataSet(DataSet dataSet) { }
    }

    [Fact]
    public void SavedSchemaIsFoundAsTheTypedSetsSchema()
    {
      FolderProject project = new FolderProject { Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) };
      Directory.CreateDirectory(project.Folder);
      try
      {
        OracleDataSet dataSet = new OracleDataSet { DataSetName = "Draft" };
        dataSet.Tables.Add("DEPT").Columns.Add("DEPTNO", typeof(int));
        string file = Path.Combine(project.Folder, "Orders.xsd");
        DataSetSchemaContext context = new DataSetSchemaContext();
        context.Adapters.Add(new OracleDataAdapter());
        Helper helper = new Helper();
        Assert.True(DataSetHelpers.CreateDataSetProjectItem(dataSet, "Orders", file, project, false, "dcOracleDataSetGenerator", "DataSet Editor", context, helper));
        Assert.Equal(1, helper.Adapters);
        Assert.Equal("Draft", dataSet.DataSetName);
        Hashtable typed = new Hashtable();
        TypeHelpers.GetTypedDataSetInfo(project, typeof(Devart.Common.DbDataSet), typed);
        Assert.Equal(file, typed[typeof(Sample.Orders).FullName]);
        DataSet read = new DataSet();
        read.ReadXmlSchema(file);
        Assert.True(read.Tables["DEPT"].Columns.Contains("DEPTNO"));
      }
      finally { Directory.Delete(project.Folder, true); }
    }
  }
}
