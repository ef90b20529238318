using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>
  /// Components on a DesignSurface saved as a form designer saves them (the CodeDOM serializers'
  /// InitializeComponent code), then that code compiled and run: it rebuilds the components.
  /// </summary>
  [Collection("Windows")]
  public class SavedCodeTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public SavedCodeTests(OracleServerFixture server)
    {
      this.server = server;
    }

    /// <summary>The IDE's naming of new components (a designer loader's service).</summary>
    sealed class Names : INameCreationService
    {
      public string CreateName(IContainer container, Type type)
      {
        string start = char.ToLowerInvariant(type.Name[0]) + type.Name.Substring(1);
        for (int i = 1; ; i++)
          if (container.Components[start + i] == null)
            return start + i;
      }
      public bool IsValidName(string name) { return true; }
      public void ValidateName(string name) { }
    }

    /// <summary>Compiles the surface's code into a class with a field for each component, as a form holds them, and runs it.</summary>
    static object Rebuild(IDesignerHost host)
    {
      StringBuilder source = new StringBuilder("public class Rebuilt {\n");
      foreach (IComponent component in host.Container.Components)
        if (component != host.RootComponent)
          source.Append("  public " + component.GetType().FullName + " " + component.Site.Name + ";\n");
      source.Append("  public Rebuilt() {\n" + DesignTimeTests.Serialize(host) + "  }\n}\n");
      CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Data.dll", typeof(OracleConnection).Assembly.Location }) { GenerateInMemory = true };
      CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, source.ToString());
      Assert.Empty(built.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
      return Activator.CreateInstance(built.CompiledAssembly.GetType("Rebuilt"));
    }

    static T Field<T>(object rebuilt, string name)
    {
      return (T)rebuilt.GetType().GetField(name).GetValue(rebuilt);
    }

    [Fact]
    public void ADroppedAdapterIsSavedWithItsFourCommands()
    {
      ServiceContainer ide = new ServiceContainer();
      ide.AddService(typeof(INameCreationService), new Names());
      using (DesignSurface surface = new DesignSurface(ide, typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        // The toolbox's drop: the component, then its designer's InitializeNewComponent.
        OracleDataAdapter adapter = (OracleDataAdapter)new ToolboxItem(typeof(OracleDataAdapter)).CreateComponents(host, new Hashtable()).Single();
        Assert.Contains(adapter.SelectCommand, host.Container.Components.Cast<IComponent>());

        object rebuilt = Rebuild(host);

        OracleDataAdapter saved = Field<OracleDataAdapter>(rebuilt, adapter.Site.Name);
        Assert.Same(Field<OracleCommand>(rebuilt, adapter.SelectCommand.Name), saved.SelectCommand);
        Assert.Same(Field<OracleCommand>(rebuilt, adapter.InsertCommand.Name), saved.InsertCommand);
        Assert.Same(Field<OracleCommand>(rebuilt, adapter.UpdateCommand.Name), saved.UpdateCommand);
        Assert.Same(Field<OracleCommand>(rebuilt, adapter.DeleteCommand.Name), saved.DeleteCommand);
        Assert.Equal(4, new object[] { saved.SelectCommand, saved.InsertCommand, saved.UpdateCommand, saved.DeleteCommand }.Distinct().Count());
      }
    }

    [Fact]
    public void CommandsWithDerivedAndAddedParametersAreSavedWithTheirConnectionTextAndTypedParameters()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        connection.ConnectionString = server.ConnectionString();
        connection.Open();
        new OracleCommand("CREATE OR REPLACE PACKAGE SAVED_PKG AS\n  PROCEDURE GREET(P_NAME IN VARCHAR2, P_TIMES IN NUMBER, P_TEXT OUT VARCHAR2);\nEND SAVED_PKG;", connection).ExecuteNonQuery();
        new OracleCommand("CREATE OR REPLACE PACKAGE BODY SAVED_PKG AS\n  PROCEDURE GREET(P_NAME IN VARCHAR2, P_TIMES IN NUMBER, P_TEXT OUT VARCHAR2) IS\n  BEGIN\n    P_TEXT := UPPER(P_NAME) || P_TIMES;\n  END;\nEND SAVED_PKG;", connection).ExecuteNonQuery();
        OracleCommand derived = (OracleCommand)host.CreateComponent(typeof(OracleCommand), "oracleCommand1");
        derived.Connection = connection;
        derived.CommandType = CommandType.StoredProcedure;
        derived.CommandText = "SAVED_PKG.GREET";
        // What the command editor's "Get Parameters" runs.
        OracleCommandBuilder.DeriveParameters(derived);
        connection.Close();
        OracleCommand added = (OracleCommand)host.CreateComponent(typeof(OracleCommand), "oracleCommand2");
        added.Connection = connection;
        added.CommandText = "SELECT :deptno * 2 FROM DUAL";
        added.Parameters.Add("deptno", OracleDbType.Integer).Value = 10;

        object rebuilt = Rebuild(host);

        OracleConnection savedConnection = Field<OracleConnection>(rebuilt, "oracleConnection1");
        OracleCommand savedDerived = Field<OracleCommand>(rebuilt, "oracleCommand1");
        OracleCommand savedAdded = Field<OracleCommand>(rebuilt, "oracleCommand2");
        Assert.Same(savedConnection, savedDerived.Connection);
        Assert.Same(savedConnection, savedAdded.Connection);
        Assert.Equal(CommandType.StoredProcedure, savedDerived.CommandType);
        Assert.Equal("SAVED_PKG.GREET", savedDerived.CommandText);
        Assert.Equal(new[] { "P_NAME VarChar Input ", "P_TIMES Number Input ", "P_TEXT VarChar Output " },
          savedDerived.Parameters.Cast<OracleParameter>().Select(p => p.ParameterName + " " + p.OracleDbType + " " + p.Direction + " " + p.Value).ToArray());
        Assert.Equal("SELECT :deptno * 2 FROM DUAL", savedAdded.CommandText);
        OracleParameter deptno = savedAdded.Parameters.Cast<OracleParameter>().Single();
        Assert.Equal("deptno Integer 10", deptno.ParameterName + " " + deptno.OracleDbType + " " + deptno.Value);

        // The rebuilt components run against the server as the designed ones would.
        savedConnection.Open();
        savedDerived.Parameters["P_NAME"].Value = "scott";
        savedDerived.Parameters["P_TIMES"].Value = 3;
        savedDerived.ExecuteNonQuery();
        Assert.Equal("SCOTT3", savedDerived.Parameters["P_TEXT"].Value);
        Assert.Equal(20m, Convert.ToDecimal(savedAdded.ExecuteScalar()));
        savedConnection.Close();
      }
    }
  }
}
