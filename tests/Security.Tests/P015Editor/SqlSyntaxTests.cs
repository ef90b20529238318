using System.Collections;
using System.Drawing;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using Xunit;

namespace Security.Tests.P015Editor
{
    // The SQL lexer and parser that SourceEditorForm attaches, driven the way the editor drives its
    // lexer: ParseLine per line with the state of the line before, Load after an edit, then the
    // completion request a typed character raises.
    public class SqlSyntaxTests
    {
        static readonly string[] Text =
        {
            "SELECT e.ename, 'it''s' AS s -- note",
            "FROM scott.emp e JOIN dept d ON e.deptno = d.deptno /* open",
            " still comment */ WHERE e.sal > 10.5 AND e.id IN (SELECT id FROM bonus b)",
            "ORDER BY 1;",
            "update dept set x = 1",
        };

        static SqlImageResources Load()
        {
            var parser = new SqlImageResources();
            var lines = new LineCollection();
            foreach (string line in Text)
                lines.Add(line);
            ((ISyntaxState)parser).SetLines(lines);
            ((ISyntaxDocument)parser).Load();
            return parser;
        }

        // Style of each character: the style index + 1 per character, as the painter reads it.
        static string Styles(IParseContext lexer, ref int state, string line)
        {
            short[] styles = new short[line.Length];
            state = lexer.ParseLine(state, 0, line, ref styles);
            var text = new System.Text.StringBuilder();
            foreach (short s in styles)
                text.Append((char)('0' + s - 1));
            return text.ToString();
        }

        [Fact]
        public void ColoursKeywordsStringsCommentsAcrossLines()
        {
            IParseContext lexer = new SqlImageResources();
            int state = 0;
            string first = Styles(lexer, ref state, Text[0]);
            Assert.Equal("222222", first.Substring(0, 6));                  // SELECT
            Assert.Equal("0", first.Substring(7, 1));                       // e
            Assert.Equal("6666666", first.Substring(Text[0].IndexOf('\''), 7));   // 'it''s'
            Assert.Equal("3333333", first.Substring(Text[0].IndexOf("--")));   // -- note
            string second = Styles(lexer, ref state, Text[1]);
            Assert.Equal("3333333", second.Substring(Text[1].IndexOf("/*")));  // /* open
            Assert.NotEqual(0, state);                                      // the comment goes on
            string third = Styles(lexer, ref state, Text[2]);
            Assert.Equal(new string('3', 17), third.Substring(0, 17));      // still comment */
            Assert.Equal("22222", third.Substring(Text[2].IndexOf("WHERE"), 5)); // WHERE
            Assert.Equal("1111", third.Substring(Text[2].IndexOf("10.5"), 4));  // 10.5
            Assert.Equal(0, state);
            Assert.Equal("reswords", lexer.Settings().Styles.GetStyle(SqlImageResources.KeywordToken).Name);
            Assert.True(lexer.Settings().IsCommentStyle(SqlImageResources.CommentToken));

            // Transact-SQL reads [name] as one name; plain SQL (SSIS's other dialect) does not,
            // and switching keeps the one set of styles.
            state = 0;
            Assert.Equal("00000", Styles(lexer, ref state, "[x y]"));
            ((SqlImageResources)lexer).SetSyntaxType(1);
            Assert.Equal("40504", Styles(lexer, ref state, "[x y]"));
            Assert.Equal(7, lexer.Settings().Styles.Count);
        }

        [Fact]
        public void ParsesQueriesIntoClausesTablesAndAliases()
        {
            SqlImageResources parser = Load();
            ISyntaxToken root = parser.Tokens.Root();
            Assert.Equal(2, root.ChildCount());
            ISyntaxToken query = root.GetChildList().GetItem(0);
            Assert.Equal((int)MsSqlNodeType.SelectQuery, query.GetDepth());
            Assert.Equal(new Point(11, 3), query.GetBounds().b());
            // One SelectItem per item of the select list, where SourceEditorForm drops columns.
            ISyntaxToken list = query.FindChildByDepth((int)MsSqlNodeType.SelectList);
            Assert.Equal(2, list.ChildCount());
            Assert.Equal(new Point(7, 0), list.GetChildList().GetItem(0).GetLocation());
            Assert.Equal(new Point(14, 0), list.GetChildList().GetItem(0).GetBounds().b());
            ISyntaxToken from = query.FindChildByDepth((int)MsSqlNodeType.FromStatement);
            Assert.Equal("scott.emp", from.GetChildList().GetItem(0).GetText());
            Assert.Equal("d", from.GetChildList().GetItem(1).FindChildByDepth((int)MsSqlNodeType.TableAlias).GetText());
            ISyntaxToken where = query.FindChildByDepth((int)MsSqlNodeType.WhereStatement);
            Assert.Equal((int)MsSqlNodeType.SelectQuery, where.GetChildList().GetItem(0).GetDepth());
            Assert.Equal((int)MsSqlNodeType.Update, root.GetChildList().GetItem(1).GetDepth());

            // The query over several lines is an outlining region.
            var regions = new ArrayList();
            Assert.Equal(1, ((ISyntaxDocument)parser).MakeInputHintList(regions));

            // Lines given as an array replace those given before.
            ((ISyntaxState)parser).SetLinesFromArray(Text);
            ((ISyntaxState)parser).SetLinesFromArray(new[] { "update dept set x = 1" });
            ((ISyntaxDocument)parser).Load();
            Assert.Equal(new[] { "update dept set x = 1" }, ((ISyntaxState)parser).GetLinesArray());
            Assert.Equal(1, parser.Tokens.Root().ChildCount());
            Assert.Equal((int)MsSqlNodeType.Update, parser.Tokens.Root().GetChildList().GetItem(0).GetDepth());
        }

        [Fact]
        public void CompleteWordOffersTheTablesAndAnAliasThatNamesNoTableGivesNoList()
        {
            // The member list after "alias." is EditorControlTests.ADotAfterATableAliasListsItsColumns.
            SqlImageResources parser = Load();
            var emp = new CompletionItem("scott.emp");
            emp.Items.Add("ENAME");
            emp.Items.Add("SAL");
            ((SqlCompletionSource)parser.Provider).Items().Add(emp);

            // Complete-word inside a query offers the table names.
            var word = new CompletionRequest { Stage = ParseStage.CompleteWord, c = 1 };
            ((ISyntaxDocument)parser).Attach(Text[1], new Point(7, 1), word);       // in "scott"
            Assert.Equal(ParseStage.CompleteWord, word.Stage);
            Assert.Equal("scott.emp", ((INodeList)word.Items).GetLevelAt(0).get_Name());

            // An alias that names no table gives no list.
            var none = new CompletionRequest { b = '.' };
            ((ISyntaxDocument)parser).Attach("x.", new Point(2, 4), none);
            Assert.False(none.HasItems);
        }
    }
}
