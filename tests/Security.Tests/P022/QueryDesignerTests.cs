using System;
using Devart.Data.Oracle.ReportingServices.Design;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.QueryDesigners.Extensions;
using Xunit;

namespace Security.Tests.P022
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

		[Theory]
		[InlineData(CommandType.Text, QueryDesignerKind.Text)]
		[InlineData(CommandType.StoredProcedure, QueryDesignerKind.StoredProcedure)]
		public void CommandGoesToItsDesigner(CommandType type, QueryDesignerKind expected)
		{
			var designer = new OracleQueryDesigner { Command = new Command { CommandType = type, CommandText = "EMP" } };
			Assert.True(designer.InitializeQueryDesigner());
			Assert.Equal(expected, designer.ActiveDesigner);
			Assert.Equal("EMP", designer.QueryText);
		}

		[Fact]
		public void NoCommandNoDesigner()
		{
			var designer = new OracleQueryDesigner();
			Assert.False(designer.InitializeQueryDesigner());
			Assert.Equal(QueryDesignerKind.None, designer.ActiveDesigner);
		}
	}
}
