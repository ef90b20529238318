using System;
using Devart.Data.Oracle.AnalysisServices;
using Microsoft.ReportingServices.DataProcessing;
using Xunit;

namespace Security.Tests.P019
{
	public class QueryDesignerTests
	{
		private class Command : IDbCommand
		{
			public string CommandText { get; set; }
			public int CommandTimeout { get; set; }
			public CommandType CommandType { get; set; }
			public IDataParameterCollection Parameters { get { return null; } }
			public IDbTransaction Transaction { get; set; }
			public void Cancel() { }
			public IDataParameter CreateParameter() { return null; }
			public IDataReader ExecuteReader(CommandBehavior behavior) { throw new NotSupportedException(); }
			public void Dispose() { }
		}

		private class NoServices : IServiceProvider
		{
			public object GetService(Type serviceType) { return null; }
		}

		// Runs under xvfb-run: the designer makes WinForms controls.
		[Fact]
		public void WithoutAVisualBuilderTheQueryIsEditedAsText()
		{
			var command = new Command { CommandText = "SELECT * FROM EMP" };
			var designer = new OracleQueryDesigner { Command = command, ServiceProvider = new NoServices() };
			bool? active = null;
			designer.EnableAltDesignerChanged += (sender, e) => active = e.Enable;

			Assert.True(designer.InitializeQueryDesigner());
			var text = Assert.IsType<System.Windows.Forms.TextBox>(designer.QueryDesigner);
			Assert.Equal("SELECT * FROM EMP", text.Text);
			Assert.Null(designer.ToolBar);

			text.Text = "SELECT ENAME FROM EMP";
			Assert.Same(command, designer.Command);
			Assert.Equal("SELECT ENAME FROM EMP", command.CommandText);
			designer.OnActivateView();
			Assert.True(active);
		}
	}
}
