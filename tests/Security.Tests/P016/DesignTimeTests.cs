using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>
  /// 016's design-time classes on System.Design's DesignSurface, the host that stands for the
  /// IDE's form designer here.
  /// </summary>
  [Collection("Windows")]
  public class DesignTimeTests
  {
    /// <summary>
    /// Writes InitializeComponent's statements for every component of the surface, as C#: as a form
    /// designer writes them, the components' creations come first, then their properties.
    /// </summary>
    internal static string Serialize(IDesignerHost host)
    {
      DesignerSerializationManager sessionOwner = new DesignerSerializationManager(host);
      IDesignerSerializationManager manager = sessionOwner;
      // What a CodeDOM designer loader registers: the provider of the standard component serializer.
      manager.AddSerializationProvider((IDesignerSerializationProvider)Activator.CreateInstance(
        typeof(CodeDomSerializer).Assembly.GetType("System.ComponentModel.Design.Serialization.CodeDomSerializationProvider"), true));
      using (sessionOwner.CreateSession())
      {
        RootContext root = new RootContext(new CodeThisReferenceExpression(), host.RootComponent);
        manager.Context.Push(root);
        StringWriter creations = new StringWriter(), text = new StringWriter();
        CodeDomProvider cs = CodeDomProvider.CreateProvider("CSharp");
        foreach (IComponent component in host.Container.Components)
        {
          if (component == host.RootComponent)
            continue;
          ExpressionContext context = new ExpressionContext(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), component.Site.Name), component.GetType(), host.RootComponent, component);
          manager.Context.Push(context);
          manager.SetName(component, component.Site.Name);
          CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer(component.GetType(), typeof(CodeDomSerializer));
          CodeStatementCollection statements = (CodeStatementCollection)serializer.Serialize(manager, component);
          manager.Context.Pop();
          foreach (CodeStatement statement in statements)
          {
            CodeAssignStatement assign = statement as CodeAssignStatement;
            bool creation = assign != null && assign.Left is CodeFieldReferenceExpression && assign.Right is CodeObjectCreateExpression;
            cs.GenerateCodeFromStatement(statement, creation ? creations : text, new CodeGeneratorOptions());
          }
        }
        return creations.ToString() + text.ToString();
      }
    }

    [Fact]
    public void SerializersWriteConnectionStringFirstAndComponentReferences()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        OracleCommand command = (OracleCommand)host.CreateComponent(typeof(OracleCommand), "oracleCommand1");
        OracleDataAdapter adapter = (OracleDataAdapter)host.CreateComponent(typeof(OracleDataAdapter), "oracleDataAdapter1");
        connection.ConnectionString = "Server=127.0.0.1;User Id=scott;Password=tiger";
        command.CommandText = "SELECT * FROM dept";
        command.Connection = connection;
        adapter.SelectCommand = command;

        string code = Serialize(host);

        Assert.Contains("this.oracleCommand1.Connection = this.oracleConnection1;", code);
        Assert.Contains("this.oracleDataAdapter1.SelectCommand = this.oracleCommand1;", code);
        Assert.Contains("this.oracleCommand1.CommandText = \"SELECT * FROM dept\";", code);
        // Unset references (transaction, the adapter's other commands) write nothing.
        Assert.DoesNotContain("= null;", code);
        // Setting ConnectionString resets the connection's other settings, so it comes first.
        string connectionCode = code.Substring(code.IndexOf("this.oracleConnection1."));
        Assert.StartsWith("this.oracleConnection1.ConnectionString = ", connectionCode);
      }
    }

    [Fact]
    public void DataSetSerializerAddsItsTableComponentsAndTheTablesTheirCommands()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleCommand command = (OracleCommand)host.CreateComponent(typeof(OracleCommand), "oracleCommand1");
        OracleDataTable table = (OracleDataTable)host.CreateComponent(typeof(OracleDataTable), "oracleDataTable1");
        OracleDataTable other = (OracleDataTable)host.CreateComponent(typeof(OracleDataTable), "oracleDataTable2");
        OracleDataSet dataSet = (OracleDataSet)host.CreateComponent(typeof(OracleDataSet), "oracleDataSet1");
        table.SelectCommand = command;
        dataSet.Tables.Add(table);

        string code = Serialize(host);

        Assert.Contains("this.oracleDataTable1.SelectCommand = this.oracleCommand1;", code);
        Assert.Contains("this.oracleDataSet1.Tables.Add(this.oracleDataTable1);", code);
        Assert.DoesNotContain("Tables.Add(this.oracleDataTable2)", code);
      }
    }

    [Fact]
    public void AlerterGetsItsDesignerAndItsConnectionIsWritten()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        OracleAlerter alerter = (OracleAlerter)host.CreateComponent(typeof(OracleAlerter), "oracleAlerter1");
        Assert.IsType<OracleAlerterDesigner>(host.GetDesigner(alerter));
        alerter.Connection = connection;
        Assert.Contains("this.oracleAlerter1.Connection = this.oracleConnection1;", Serialize(host));
      }
    }
  
    [Fact]
    public void CommandEditorPicksACommandOfTheDesign()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        OracleCommand first = (OracleCommand)host.CreateComponent(typeof(OracleCommand), "oracleCommand1");
        OracleCommand second = (OracleCommand)host.CreateComponent(typeof(OracleCommand), "oracleCommand2");
        EditorService editor = new EditorService(surface);
        // The adapter's command properties name their editor.
        UITypeEditor commandEditor = (UITypeEditor)TypeDescriptor.GetProperties(typeof(OracleDataAdapter))["SelectCommand"].GetEditor(typeof(UITypeEditor));
        Assert.IsType<OracleCommandEditor>(commandEditor);

        // The drop-down offers "(none)" and the two commands, not the connection.
        editor.Pick = "oracleCommand2";
        Assert.Same(second, commandEditor.EditValue(null, editor, first));
        Assert.Equal(new[] { "(none)", "oracleCommand1", "oracleCommand2" }, editor.Offered);
        // Closing the drop-down without a new choice keeps the value.
        editor.Pick = null;
        Assert.Same(first, commandEditor.EditValue(null, editor, first));
        editor.Pick = "(none)";
        Assert.Null(commandEditor.EditValue(null, editor, first));
      }
    }
  }

  /// <summary>Stands for the property grid's editor service: picks the named entry of a drop-down tree or list.</summary>
  internal sealed class EditorService : IWindowsFormsEditorService, IServiceProvider
  {
    private readonly IServiceProvider host;
    public string Pick;
    public string[] Offered;
    public Form ShownDialog;
    public Func<Form, DialogResult> OnDialog = form => DialogResult.OK;

    public EditorService(IServiceProvider host)
    {
      this.host = host;
    }

    public object GetService(Type serviceType)
    {
      return serviceType == typeof(IWindowsFormsEditorService) ? this : host.GetService(serviceType);
    }

    public void CloseDropDown()
    {
    }

    public void DropDownControl(Control control)
    {
      TreeView tree = control as TreeView;
      if (tree != null)
      {
        Offered = new string[tree.Nodes.Count];
        for (int i = 0; i < tree.Nodes.Count; i++)
        {
          Offered[i] = tree.Nodes[i].Text;
          if (tree.Nodes[i].Text == Pick)
            tree.SelectedNode = tree.Nodes[i];
        }
      }
      CheckedListBox checkedList = control as CheckedListBox;
      if (checkedList != null && Pick != null)
        checkedList.SetItemChecked(checkedList.Items.IndexOf(Pick), !checkedList.GetItemChecked(checkedList.Items.IndexOf(Pick)));
      ListBox list = control as ListBox;
      foreach (Control child in control.Controls)
        list = list ?? child as ListBox;
      if (list != null)
      {
        Offered = new string[list.Items.Count];
        for (int i = 0; i < list.Items.Count; i++)
          Offered[i] = list.Items[i].ToString();
        foreach (object item in list.Items)
          if (Pick != null && item.ToString() == Pick)
            list.SelectedItem = item;
      }
    }

    public DialogResult ShowDialog(Form dialog)
    {
      ShownDialog = dialog;
      return OnDialog(dialog);
    }
  }
}
