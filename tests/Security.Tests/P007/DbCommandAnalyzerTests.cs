using System.Collections.Generic;
using System.Data.SqlClient;
using Devart.Data.ReportingServices;
using Microsoft.ReportingServices.DataProcessing;
using Xunit;

namespace Security.Tests.P007
{
	public class DbCommandAnalyzerTests
	{
		// The names GetParameters finds in a query, in order, as the Report Designer lists them.
		static string Found(string text)
		{
			var analyzer = new DbCommandAnalyzer(new SqlCommand(text));
			var names = new List<string>();
			foreach (IDataParameter p in analyzer.GetParameters())
				names.Add(p.ParameterName);
			return string.Join(",", names);
		}

		[Fact]
		public void FindsTheParametersOfAReportQuery()
		{
			Assert.Equal("@dept,@from", Found("SELECT name FROM emp WHERE dept = @dept AND hired >= @from OR dept = @dept"));
		}

		[Fact]
		public void SkipsQuotedTextCommentsAndLongerWords()
		{
			Assert.Equal("@a,@b", Found("SELECT '@x ''@y', \"@z\", [@w] FROM t /* @c\n@d */ WHERE a = @a -- @e\n AND b = @b AND c = e@f AND @@ROWCOUNT > 0"));
			// An unclosed quote or comment hides the rest of the text.
			Assert.Equal("@a", Found("SELECT * FROM t WHERE a = @a AND b = '@b"));
			Assert.Equal("@a", Found("SELECT * FROM t WHERE a = @a /* AND b = @b"));
		}

		[Fact]
		public void KeepsEveryQuestionMarkAndSkipsExpressions()
		{
			Assert.Equal("?,?", Found("SELECT * FROM t WHERE a = ? AND b = ? AND c = '?'"));
			Assert.Equal("", Found("=\"SELECT * FROM t WHERE a = @a\""));
		}

		[Fact]
		public void LeavesOutNamesTheQueryDeclaresOrSets()
		{
			Assert.Equal("@y", Found("DECLARE @n int, @x varchar(10)\nSET @x = 'a'\nSELECT * FROM t WHERE a = @x AND b = @y AND c = @n"));
			Assert.Equal("@x", Found("SELECT @total = SUM(a) FROM t WHERE b = @x"));
			// A word that only ends in SET starts no statement.
			Assert.Equal("@x", Found("UPSET @x = 1"));
			Assert.Equal("@x", Found("SELECT 1 /*c*/SET @y = @x"));
		}
	}
}
