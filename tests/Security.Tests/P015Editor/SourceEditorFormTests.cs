using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Oracle;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Security.Tests.P015;
using VelneNo.Common;
using VelneNo.Editor;
using Xunit;

namespace Security.Tests.P015Editor
{
    // The SSIS source editor's query pane is the editor control with the MS SQL parser: items of
    // its object browser dropped on the query edit the statement (run under xvfb).
    [Collection("GDI drawing")]
    public class SourceEditorFormTests : IClassFixture<OracleServerFixture>
    {
        private readonly OracleServerFixture server;

        public SourceEditorFormTests(OracleServerFixture server)
        {
            this.server = server;
        }

        static ChartModel Show(SourceEditorForm form, string sql)
        {
            ChartModel editor = (ChartModel)form.Controls.Find("syntaxtEditQueryEditor", true)[0];
            form.Show();
            editor.Text = sql;
            form.Refresh();
            Application.DoEvents();
            return editor;
        }

        // Drops a browser item on the query at a text position, as a drag from the tree ends.
        static void Drop(ChartModel editor, BrowserNode item, string nodeText, int column, int line)
        {
            TreeNode node = new TreeNode(nodeText) { Tag = item };
            Point at = editor.PointToScreen(editor.TextToScreen(column, line) + new Size(1, 2));
            DragEventArgs e = new DragEventArgs(new DataObject(node), 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Move);
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { e });
        }

        // A message as the message loop hands it on: the form's preprocessing (shortcuts,
        // mnemonics) first, then the window procedure of the control.
        static void Send(Control control, int msg, int wParam, int lParam = 0)
        {
            Message m = Message.Create(control.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
            if (!control.PreProcessMessage(ref m))
                WindowHelper.SendWindowMessage(control.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        // A key down, and the character it makes.
        static void Press(Control control, Keys key, char ch = '\0')
        {
            Send(control, 0x100, (int)key);
            if (ch != '\0')
                Send(control, 0x102, ch);
        }

        static void Type(Control control, string text)
        {
            foreach (char c in text)
                Press(control, c == ' ' ? Keys.Space : c == '.' ? Keys.OemPeriod : c == '=' ? Keys.Oemplus : (Keys)char.ToUpperInvariant(c), c);
        }

        [Fact]
        public void TypingAfterAKeyThatMakesNoCharacterKeepsEveryCharacter()
        {
            using (SourceEditorForm form = new SourceEditorForm())
            {
                ChartModel editor = Show(form, "SELECT ENAME FROM EMP ORDER BY 1");
                Press(editor, Keys.End);
                // The C is no mnemonic of the form's "&Connection" label either.
                Type(editor, " DESC");
                Assert.Equal("SELECT ENAME FROM EMP ORDER BY 1 DESC", form.QueryText);
            }
        }

        [Fact]
        public void ConnectionsColumnsCompleteAnAliasAndTheChoiceReplacesTheWord()
        {
            using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
            {
                connection.Open();
                new OracleCommand("CREATE TABLE EMP_CODE (EMPNO NUMBER(4), ENAME VARCHAR2(10), SAL NUMBER(7,2))", connection).ExecuteNonQuery();
            }
            DataFlow flow = new DataFlow();
            IDTSComponentMetaData100 source = flow.Add(new OracleSource());
            OracleConnectionManager manager = new OracleConnectionManager { ConnectionString = server.ConnectionString() };
            source.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.GetExtendedInterface(flow.Package.Connections.Add("Oracle", manager));
            source.Instantiate().SetComponentProperty("SelectStatement", "SELECT x.ENAME FROM EMP_CODE x");
            // The designer's editor of the source loads the tables of its connection.
            using (SourceEditorForm form = ComponentUtils.GetHelper(source).CreateEditor(null, source, flow.Package.Variables, flow.Package.Connections, false))
            {
                ChartModel editor = Show(form, form.QueryText);
                Press(editor, Keys.End);
                Type(editor, " WHERE x.");
                AutoCompleteBox list = editor.CompletionBox();
                Assert.NotNull(list);
                Assert.Equal(new[] { "\"EMPNO\"", "\"ENAME\"", "\"SAL\"" }, list.Owner.Names().OrderBy(n => n));
                Press(editor, Keys.Down);
                Press(editor, Keys.Down);
                string chosen = list.Owner.Names()[list.GetListBox().GetSelectedSourceIndex()];
                Press(editor, Keys.Return, '\r');
                Assert.Null(editor.CompletionBox());
                Assert.Equal("SELECT x.ENAME FROM EMP_CODE x WHERE x." + chosen, form.QueryText);

                // A double click takes the row under the pointer, over the part of the word typed.
                Type(editor, " = x.S");
                CompletionList rows = editor.CompletionBox().GetListBox();
                int row = Enumerable.Range(0, rows.Items.Count).Single(i => list.Owner.Names()[rows.GetSourceIndex(i)] == "\"SAL\"");
                Rectangle at = rows.GetItemRectangle(row);
                int point = (at.Top + at.Height / 2) << 16 | (at.Left + 5);
                foreach (int msg in new[] { 0x201, 0x202, 0x203, 0x202 })
                    Send(rows, msg, msg == 0x202 ? 0 : 1, point);
                Assert.Null(editor.CompletionBox());
                Assert.Equal("SELECT x.ENAME FROM EMP_CODE x WHERE x." + chosen + " = x.\"SAL\"", form.QueryText);

                // Escape closes the list and leaves the text as it is.
                Type(editor, " OR x.");
                Assert.NotNull(editor.CompletionBox());
                Press(editor, Keys.Escape);
                Assert.Null(editor.CompletionBox());
                Assert.EndsWith(" OR x.", form.QueryText);
            }
        }

        [Fact]
        public void ColumnDroppedOnTheQueryGoesInAsASelectItem()
        {
            using (SourceEditorForm form = new SourceEditorForm())
            {
                ChartModel editor = Show(form, "SELECT ENAME, SAL\r\nFROM EMP");
                Assert.True(editor.AllowDrop);
                Drop(editor, new ColumnNode("COMM", "NUMBER"), "COMM", 15, 0);
                Assert.Equal("SELECT ENAME, COMM,\r\n\tSAL\r\nFROM EMP", form.QueryText);

                editor.Text = "SELECT ENAME, SAL\r\nFROM EMP";
                Drop(editor, new ColumnNode("JOB", "VARCHAR2"), "JOB", 8, 0);
                Assert.Equal("SELECT JOB,\r\n\tENAME, SAL\r\nFROM EMP", form.QueryText);

                // Off the select list the column goes before the list's last item.
                editor.Text = "SELECT ENAME, SAL\r\nFROM EMP";
                Drop(editor, new ColumnNode("MGR", "NUMBER"), "MGR", 6, 1);
                Assert.Equal("SELECT ENAME, MGR,\r\n\tSAL\r\nFROM EMP", form.QueryText);
            }
        }

        [Fact]
        public void TableDroppedReplacesTheStatementAndVariableGoesInAtTheDropPoint()
        {
            using (SourceEditorForm form = new SourceEditorForm())
            {
                ChartModel editor = Show(form, "SELECT 1 FROM DUAL");
                Drop(editor, new TableNode("EMP") { Schema = "SCOTT" }, "EMP", 3, 0);
                Assert.Equal("SELECT * FROM SCOTT.EMP", form.QueryText);

                // While something is dragged over the query the caret follows the pointer.
                Point over = editor.PointToScreen(editor.TextToScreen(9, 0) + new Size(1, 2));
                typeof(Control).GetMethod("OnDragOver", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor,
                    new object[] { new DragEventArgs(new DataObject("x"), 0, over.X, over.Y, DragDropEffects.All, DragDropEffects.None) });
                Assert.Equal(new Point(9, 0), editor.CaretPosition());

                editor.Text = "SELECT * FROM EMP WHERE DEPTNO = ";
                Drop(editor, new VariableNode("Dept", System.TypeCode.Int32, false, ""), "User::Dept", 33, 0);
                Assert.Equal("SELECT * FROM EMP WHERE DEPTNO = '<@User::Dept>'", form.QueryText);
            }
        }
    }
}
