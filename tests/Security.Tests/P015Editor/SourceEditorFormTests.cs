using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.SSIS.Common.Design;
using VelneNo.Editor;
using Xunit;

namespace Security.Tests.P015Editor
{
    // The SSIS source editor's query pane is the editor control with the MS SQL parser: items of
    // its object browser dropped on the query edit the statement (run under xvfb).
    [Collection("GDI drawing")]
    public class SourceEditorFormTests
    {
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
