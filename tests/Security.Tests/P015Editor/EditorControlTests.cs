using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VelneNo.Design.Dialogs;
using VelneNo.Editor;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using Xunit;

namespace Security.Tests.P015Editor
{
    // The editor control (ChartModel) as SourceEditorForm hosts it: in a Form, with the MS SQL
    // parser, driven through its text, key map, search, completion and writers (run under xvfb).
    // GdiNative keeps the device contexts it serves in one table: painting tests run one at a time.
    [Collection("GDI drawing")]
    public class EditorControlTests
    {
        static ChartModel Show(Form form, string text)
        {
            var editor = new ChartModel();
            editor.Dock = DockStyle.Fill;
            editor.Font = new Font("Courier New", 10f);
            form.ClientSize = new Size(600, 200);
            form.Controls.Add(editor);
            editor.SetSyntaxParser(new SqlImageResources());
            editor.Text = text;
            form.Show();
            form.Refresh();
            Application.DoEvents();
            return editor;
        }

        static bool Key(ChartModel editor, Keys keys)
        {
            int slot = 0;
            return editor.KeyBindings().TryGetKeyCode(keys, ref slot);
        }

        static string Text(ChartModel editor)
        {
            return editor.Text.Replace("\r\n", "|");
        }

        [Fact]
        public void PaintsSqlKeywordsStringsAndCommentsInTheirColours()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT 'x' -- note\r\nFROM dual");
                using (var bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                {
                    editor.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                    // After painting, the shown lines carry the lexer's styles: SELECT, the string
                    // and the comment each in another one.
                    short[] cells = editor.Lines().LastIndexOfChar(0).GetCells();
                    Assert.NotEqual(0, (byte)cells[0]);
                    Assert.NotEqual((byte)cells[0], (byte)cells[7]);
                    Assert.NotEqual((byte)cells[7], (byte)cells[11]);
                    int blue = 0;
                    Point at = editor.TextToScreen(0, 0);
                    for (int x = at.X; x < at.X + 40; x++)
                        for (int y = at.Y; y < at.Y + 12; y++)
                        {
                            Color c = bitmap.GetPixel(x, y);
                            if (c.B > 150 && c.R < 100 && c.G < 100)
                                blue++;
                        }
                    Assert.True(blue > 10, "keyword pixels: " + blue);
                }
                // Shown white space: one marker per space, also after the font grows.
                editor.Text = "x    y";
                editor.WhiteSpace().IsEnabled(true);
                foreach (float size in new[] { 10f, 20f })
                {
                    editor.Font = new Font("Courier New", size);
                    using (var bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                    {
                        editor.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                        Point from = editor.TextToScreen(4, 0), to = editor.TextToScreen(5, 0);
                        int ink = 0;
                        for (int x = from.X; x < to.X; x++)
                            for (int y = from.Y; y < from.Y + editor.Painter().LineHeight; y++)
                                if (bitmap.GetPixel(x, y).GetBrightness() < 0.9f)
                                    ink++;
                        Assert.True(ink > 0, "no marker in the last space at " + size + "pt");
                    }
                }
            }
        }

        [Fact]
        public void TypesSelectsCutsPastesAndUndoesThroughTheKeyMap()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT 1\r\nFROM dual");
                ((ICaretHost)editor).SetCaretPosition(new Point(8, 0));
                foreach (char c in ", 2")
                    editor.InsertChar(c);
                Assert.Equal("SELECT 1, 2|FROM dual", Text(editor));
                Assert.True(Key(editor, Keys.Control | Keys.Z));
                Assert.Equal("SELECT 1|FROM dual", Text(editor));
                Assert.True(Key(editor, Keys.Control | Keys.Shift | Keys.Z));
                Assert.Equal("SELECT 1, 2|FROM dual", Text(editor));
                Assert.True(Key(editor, Keys.Control | Keys.A));
                Assert.Equal("SELECT 1, 2\r\nFROM dual", editor.SelectedText());
                Assert.True(Key(editor, Keys.Control | Keys.X));
                Assert.Equal("", Text(editor));
                Assert.True(Key(editor, Keys.Control | Keys.V));
                Assert.Equal("SELECT 1, 2|FROM dual", Text(editor));
                // Home goes to the start of the line; Delete takes the character there.
                ((ICaretHost)editor).SetCaretPosition(new Point(0, 1));
                editor.MoveToNextWord();
                Assert.True(Key(editor, Keys.Delete));
                Assert.Equal("SELECT 1, 2|ROM dual", Text(editor));
                // Enter splits the line at the caret, Backspace joins it again.
                ((ICaretHost)editor).SetCaretPosition(new Point(3, 1));
                Assert.True(Key(editor, Keys.Return));
                Assert.Equal("SELECT 1, 2|ROM| dual", Text(editor));
                Assert.Equal(new Point(0, 2), editor.CaretPosition());
                Assert.True(Key(editor, Keys.Back));
                Assert.Equal("SELECT 1, 2|ROM dual", Text(editor));
            }
        }

        [Fact]
        public void ScrollBarFollowsTheCaretAndScrollsTheView()
        {
            using (var form = new Form())
            {
                var lines = new string[100];
                for (int i = 0; i < lines.Length; i++)
                    lines[i] = "SELECT " + (i + 1) + " FROM dual";
                ChartModel editor = Show(form, string.Join("\r\n", lines));
                ScrollBar bar = editor.Scrolling().get_VerticalBar();
                Assert.True(bar.Visible);
                Assert.Equal(0, bar.Value);
                // Ctrl+End takes the caret to the last line; the view and the bar follow it.
                Assert.True(Key(editor, Keys.Control | Keys.End));
                int first = editor.Scrolling().get_SelectionStart();
                Assert.True(first > 0);
                Assert.Equal(first, bar.Value);
                Assert.Equal(new Point(20, 99), editor.CaretPosition());
                // Dragging the bar's thumb scrolls the view: line 10 comes to the top.
                typeof(ScrollBar).GetMethod("OnScroll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, 10) });
                Assert.Equal(10, editor.Scrolling().get_SelectionStart());
                Assert.Equal(0, editor.TextToScreen(0, 10).Y);
                // A line wider than the view brings the horizontal bar; End scrolls across to it.
                editor.Text = "SELECT '" + new string('x', 200) + "' FROM dual";
                form.Refresh();
                ScrollBar across = editor.Scrolling().get_HorizontalBar();
                Assert.True(across.Visible);
                Assert.True(Key(editor, Keys.End));
                Assert.True(editor.Scrolling().get_Column() > 0);
                Assert.Equal(editor.Scrolling().get_Column(), across.Value);
            }
        }

        // Plain text (no parser) in a proportional font: a span is measured from the column it
        // starts at, and word wrap breaks the line where the view ends.
        [Fact]
        public void PlainTextIsMeasuredFromTheColumnAskedAndWrapsThere()
        {
            using (var form = new Form())
            {
                var editor = new ChartModel { Dock = DockStyle.Fill, Font = new Font("DejaVu Sans", 10f) };
                form.ClientSize = new Size(300, 200);
                form.Controls.Add(editor);
                editor.Text = new string('i', 40) + new string('W', 40);
                form.Show();
                Application.DoEvents();
                var host = (IRenderHost)editor;
                int narrow = host.MeasureSpan(0, 0, 10);
                int wide = host.MeasureSpan(0, 40, 10);
                Assert.True(wide > narrow, narrow + " / " + wide);
                int count;
                Assert.Equal(wide, host.MeasureSpanOut(0, 40, -1, wide, out count, true));
                Assert.Equal(10, count);
                // Wrapped, no row is wider than the view: the rows take at least the whole
                // line's width.
                int whole = host.MeasureSpan(0, 0, 80);
                editor.SetWordWrap(true);
                Application.DoEvents();
                int rows = editor.DisplayLines().GetCount();
                Assert.True(rows * ((TextBuffer)editor.DisplayLines()).get_Zoom() >= whole, rows + " rows for " + whole);
            }
        }

        [Fact]
        public void MouseClickPlacesTheCaretAndDragSelects()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT e.ename\r\nFROM emp e");
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                Func<string, Point, object> mouse = (name, at) => typeof(Control).GetMethod(name, flags)
                    .Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X + 1, at.Y + 2, 0) });
                mouse("OnMouseDown", editor.TextToScreen(5, 1));
                mouse("OnMouseUp", editor.TextToScreen(5, 1));
                Assert.Equal(new Point(5, 1), editor.CaretPosition());
                mouse("OnMouseDown", editor.TextToScreen(7, 0));
                mouse("OnMouseMove", editor.TextToScreen(14, 0));
                mouse("OnMouseUp", editor.TextToScreen(14, 0));
                Assert.Equal("e.ename", editor.SelectedText());
                Assert.Equal(new Point(14, 0), editor.CaretPosition());
                // A double click selects the word under the pointer.
                Point at = editor.TextToScreen(6, 1);
                typeof(Control).GetMethod("OnMouseDown", flags)
                    .Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.Left, 2, at.X + 1, at.Y + 2, 0) });
                mouse("OnMouseUp", editor.TextToScreen(6, 1));
                Assert.Equal("emp", editor.SelectedText());
            }
        }

        [Fact]
        public void FindsAndReplacesFromTheCaret()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT e.ename FROM scott.emp e\r\nWHERE e.sal > 10");
                Assert.True(editor.Search("EMP e"));
                Assert.Equal("emp e", editor.SelectedText());
                Assert.False(editor.Search("nothing"));
                int count;
                Assert.True(editor.ReplaceCount("e.", "x.", out count));
                Assert.Equal(2, count);
                Assert.Equal("SELECT x.ename FROM scott.emp e|WHERE x.sal > 10", Text(editor));
            }
        }

        [Fact]
        public void BookmarksToggleAndMoveThroughTheChordKeys()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT a\r\nFROM b\r\nWHERE c = 1\r\nORDER BY 1");
                int slot = 0;
                Action<Keys, Keys> chord = (first, second) =>
                {
                    Assert.True(editor.KeyBindings().TryGetKeyCode(first, ref slot));
                    Assert.True(editor.KeyBindings().TryGetKeyCode(second, ref slot));
                };
                foreach (int line in new[] { 1, 3 })
                {
                    ((ICaretHost)editor).SetCaretPosition(new Point(0, line));
                    chord(Keys.Control | Keys.K, Keys.K);                // toggle
                }
                Assert.Equal(2, editor.Source().DocumentStyle().Count);
                ((ICaretHost)editor).SetCaretPosition(new Point(0, 0));
                chord(Keys.Control | Keys.K, Keys.N);                    // next
                Assert.Equal(1, editor.CaretPosition().Y);
                chord(Keys.Control | Keys.K, Keys.N);
                Assert.Equal(3, editor.CaretPosition().Y);
                chord(Keys.Control | Keys.K, Keys.P);                    // previous
                Assert.Equal(1, editor.CaretPosition().Y);
                chord(Keys.Control | Keys.K, Keys.K);                    // off again
                Assert.Equal(1, editor.Source().DocumentStyle().Count);
            }
        }

        [Fact]
        public void OutliningFoldsTheQueryThroughCtrlMCtrlM()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "");
                editor.Outlining().SetLayoutValid(true);                // as SourceEditorForm does
                editor.Text = "SELECT a\r\nFROM b\r\nWHERE c = 1\r\nORDER BY 1";
                Assert.Equal(4, editor.DisplayLines().GetCount());
                int slot = 0;
                Assert.True(editor.KeyBindings().TryGetKeyCode(Keys.Control | Keys.M, ref slot));
                Assert.True(editor.KeyBindings().TryGetKeyCode(Keys.Control | Keys.M, ref slot));
                Assert.Equal(1, editor.DisplayLines().GetCount());      // the query's region folded
                Assert.True(editor.KeyBindings().TryGetKeyCode(Keys.Control | Keys.M, ref slot));
                Assert.True(editor.KeyBindings().TryGetKeyCode(Keys.Control | Keys.M, ref slot));
                Assert.Equal(4, editor.DisplayLines().GetCount());
            }
        }

        [Fact]
        public void ADotAfterATableAliasListsItsColumns()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT e.ename FROM scott.emp e\r\nWHERE e");
                var emp = new VelneNo.Syntax.Parsers.CompletionItem("scott.emp");
                emp.Items.Add("ENAME");
                emp.Items.Add("SAL");
                ((SqlCompletionSource)((SqlImageResources)editor.Lexer()).Provider).Items().Add(emp);
                ((ICaretHost)editor).SetCaretPosition(new Point(7, 1));
                editor.InsertChar('.');
                Assert.NotNull(editor.CompletionBox());
                CompletionRequest request = editor.RequestCompletion(ParseStage.None, '.', 0);
                Assert.Equal(ParseStage.ListMembers, request.Stage);
                Assert.Equal(2, ((ICollection)request.Items).Count);
            }
        }

        [Fact]
        public void TextSetOverOldTextIsColouredOnScreenAndInTheExport()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT 1 FROM dual");
                editor.Text = "-- note\r\nSELECT 'x' FROM dual";
                editor.DrawToBitmap(new Bitmap(10, 10), new Rectangle(0, 0, 10, 10));
                short[] comment = editor.Lines().LastIndexOfChar(0).GetCells();
                short[] query = editor.Lines().LastIndexOfChar(1).GetCells();
                Assert.NotEqual(0, (byte)comment[0]);
                Assert.NotEqual(0, (byte)query[0]);
                Assert.NotEqual((byte)comment[0], (byte)query[0]);
                var html = new StringWriter();
                Assert.True(new DocumentIO(editor, editor.Lines(), ReadMode.Binary).Save(html));
                Assert.Contains("<span style=\"color:Blue\">SELECT</span>", html.ToString());
                // So is a file loaded over it.
                editor.LoadFromStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("SELECT 2 FROM dual")), ReadMode.Auto);
                editor.DrawToBitmap(new Bitmap(10, 10), new Rectangle(0, 0, 10, 10));
                Assert.Equal((byte)query[0], (byte)editor.Lines().LastIndexOfChar(0).GetCells()[0]);
            }
        }

        // "/*" typed at the start of the first line opens a block comment: the line below is
        // coloured again, as comment.
        [Fact]
        public void ABlockCommentOpenedOnTheFirstLineRecoloursTheLinesBelow()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT 1\r\nFROM dual");
                editor.DrawToBitmap(new Bitmap(10, 10), new Rectangle(0, 0, 10, 10));
                byte keyword = (byte)editor.Lines().LastIndexOfChar(1).GetCells()[0];
                ((ICaretHost)editor).SetCaretPosition(new Point(0, 0));
                editor.InsertChar('/');
                editor.InsertChar('*');
                editor.DrawToBitmap(new Bitmap(10, 10), new Rectangle(0, 0, 10, 10));
                byte comment = (byte)editor.Lines().LastIndexOfChar(0).GetCells()[0];
                Assert.NotEqual(keyword, comment);
                Assert.Equal(comment, (byte)editor.Lines().LastIndexOfChar(1).GetCells()[0]);
            }
        }

        // Insert switches overwrite mode in its own editor only.
        [Fact]
        public void InsertTogglesOverwriteInItsOwnEditorOnly()
        {
            using (var form = new Form())
            using (var other = new Form())
            {
                ChartModel editor = Show(form, "SELECT 1");
                ChartModel second = Show(other, "SELECT 2");
                Assert.True(Key(editor, Keys.Insert));
                Assert.True(((IEditorModes)editor.Source()).OverwriteMode);
                Assert.False(((IEditorModes)second.Source()).OverwriteMode);
                ((ICaretHost)second).SetCaretPosition(new Point(7, 0));
                second.InsertChar('3');
                Assert.Equal("SELECT 32", second.Text);
            }
        }

        // At exit the editor, its scroll bars and their manager are finalized in no set order: the
        // manager's finalizer must not show or move a bar that is disposed already.
        [Fact]
        public void ScrollManagerFinalizerLaysOutNoDisposedScrollBar()
        {
            using (var form = new Form())
            {
                var lines = new string[100];
                for (int i = 0; i < lines.Length; i++)
                    lines[i] = "SELECT " + i + " FROM dual";
                ChartModel editor = Show(form, string.Join("\r\n", lines));
                ScrollBar bar = editor.Scrolling().get_VerticalBar();
                Assert.True(bar.Visible);
                bar.Dispose();
                Rectangle bounds = bar.Bounds;
                object manager = editor.Scrolling();
                manager.GetType().GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(manager, null);
                Assert.False(bar.Visible);
                Assert.Equal(bounds, bar.Bounds);
                // A manager with no view takes an offset as the vertical one does: nothing to notify.
                var unhosted = new RichTextScrollManager(null);
                unhosted.set_VerticalOffset(3);
                unhosted.set_HorizontalOffset(3);
                Assert.Equal(unhosted.get_VerticalOffset(), unhosted.get_HorizontalOffset());
            }
        }

        [Fact]
        public void SettingsDialogsReadAndApplyAChange()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT 1 FROM dual");
                var settings = new EditorSettingsDialog();
                settings.AddProvider(editor);
                Assert.True(settings.HighlightLine());                  // line numbers shown
                settings.ShowLineNumbers(false);
                settings.IndentSize(8);
                settings.RemoveProvider(editor);
                Assert.False(editor.ShowLineNumbers());
                Assert.Equal(8, editor.IndentSize());

                // The ruler's settings saved in a memento come back after a change.
                var ruler = (RulerStyle)editor.Margin();
                ruler.Position = 100;
                ruler.Dashes = new[] { 4, 8 };
                object saved = ruler.CreateMemento();
                ruler.Position = 60;
                ruler.Dashes = new[] { 2 };
                ruler.RestoreMemento(saved);
                Assert.Equal(100, ruler.Position);
                Assert.Equal(new[] { 4, 8 }, ruler.Dashes);
                // So do the braces', the links', the selection's and the document's.
                var braces = (BracketPaintSettings)editor.Braces();
                var links = (HyperTextSettings)editor.HyperText();
                var selection = (SelectionController)editor.Selection();
                var document = (TextEditor)editor.Source();
                braces.SetPaintFontStyle(FontStyle.Italic);
                links.set_FontStyle(FontStyle.Bold);
                selection.SetCommandForeColor(Color.Red);
                document.ReadOnly = true;
                object[] mementos = { braces.CreateMemento(), links.CreateMemento(), selection.CreateMemento(), document.CreateMemento() };
                braces.SetPaintFontStyle(FontStyle.Underline);
                links.set_FontStyle(FontStyle.Italic);
                selection.SetCommandForeColor(Color.Blue);
                document.ReadOnly = false;
                braces.RestoreMemento(mementos[0]);
                links.RestoreMemento(mementos[1]);
                selection.RestoreMemento(mementos[2]);
                document.RestoreMemento(mementos[3]);
                Assert.Equal(FontStyle.Italic, braces.TextFontStyle());
                Assert.Equal(FontStyle.Bold, links.get_FontStyle());
                Assert.Equal(Color.Red, selection.CommandForeColor());
                Assert.True(document.ReadOnly);
                Assert.Equal("SELECT 1 FROM dual", editor.Text);
                // And the styles list's, the scroller's and the gutter's saved states.
                var styles = (SeriesList)editor.LexStyles();
                var scroller = (RichTextScrollManager)editor.Scrolling();
                var gutter = (GutterControl)editor.Gutter();
                styles.AddSeries(new ColorStyle(editor));
                scroller.set_FallbackExtent(300);
                gutter.SetPadding(9);
                int count = styles.Count;
                object[] states = { styles.SaveState(), scroller.SaveState(), gutter.SaveState() };
                styles.Clear();
                scroller.set_FallbackExtent(400);
                gutter.SetPadding(2);
                styles.RestoreState(states[0]);
                scroller.RestoreState(states[1]);
                gutter.RestoreState(states[2]);
                Assert.Equal(count, styles.Count);
                Assert.Equal(300, scroller.get_FallbackExtent());
                Assert.Equal(9, gutter.GetPadding());

                var flags = new FlagEnumDialog();
                flags.SetValue(AnchorStyles.Top | AnchorStyles.Left);
                Assert.Equal(2, flags.GetCheckList().CheckedItems.Count);
                flags.GetCheckList().SetItemChecked(flags.GetCheckList().Items.Count - 2, true);   // Right
                Assert.Equal(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, (AnchorStyles)flags.GetValue2());
            }
        }

        // The property grid's host for SchemeEditor: its dialog "edits" the scheme in the grid and
        // answers OK.
        class GridHost : System.ComponentModel.ITypeDescriptorContext, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            public System.ComponentModel.IContainer Container { get { return null; } }
            public object Instance { get { return this; } }
            public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public object GetService(Type type) { return this; }
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
            public DialogResult ShowDialog(Form dialog)
            {
                foreach (Control control in dialog.Controls)
                    if (control is PropertyGrid)
                        ((SyntaxScheme)((PropertyGrid)control).SelectedObject).Prefix = "##";
                return DialogResult.OK;
            }
        }

        // A scheme set on a component is copied through XML, SaveToFile/LoadFromFile write and read
        // it, and SchemeEditor's dialog hands back a changed copy with the rules kept.
        [Fact]
        public void SchemeIsCopiedSavedAndLoadedThroughXml()
        {
            var scheme = new SyntaxScheme { Prefix = "--" };
            scheme.TokenRuleArray = new[] { new SyntaxStyle { Name = "Keywords", ForeColor = Color.Blue, FontStyle = FontStyle.Bold } };
            var pattern = new SyntaxPattern { Name = "comment", TokenIndex = 0, AlternativeArray = new[] { "--[^\\n]*" } };
            pattern.SubPatternArray = new[] { new ReswordSet { Name = "todo", StyleIndex = 0, Words = new[] { "TODO" } } };
            scheme.LineRuleArray = new[] { new PatternFilter { Name = "Comments", Items = new[] { pattern } } };
            var saved = new SyntaxComponent { SettingsData = scheme };
            string file = Path.GetTempFileName();
            try
            {
                saved.SaveToFile(file);
                var loaded = new SyntaxComponent();
                loaded.LoadFromFile(file);
                Assert.Equal("--", loaded.SettingsData.Prefix);
                IStyle style = loaded.SettingsData.GetTokenRule(0);
                Assert.Equal("Keywords", style.Name);
                Assert.Equal(Color.Blue.ToArgb(), style.ForeColor.ToArgb());
                Assert.Equal(FontStyle.Bold, style.FontStyle);
                PatternFilter rule = loaded.SettingsData.LineRuleArray[0];
                Assert.Equal("Comments", rule.Name);
                Assert.Equal("TODO", rule.Items[0].SubPatternArray[0].Words[0]);
                Assert.Equal(0, rule.Items[0].TokenIndex);
                Assert.Equal("-- x", rule.GetRegex().Match("SELECT 1 -- x").Value);
                // The rule's expression follows a pattern that changed and told it so, and a
                // change of its case setting, which the notice keeps.
                rule.Items[0].AlternativeArray = new[] { "REM[^\\n]*" };
                ((IHighlightRule)rule).Build();
                Assert.Equal("REM x", rule.GetRegex().Match("SELECT 1 REM x").Value);
                rule.CaseSensitive = true;
                Assert.False(rule.GetRegex().IsMatch("rem x"));
                ((IHighlightRule)rule).Build();
                Assert.True(rule.CaseSensitive);
                Assert.False(rule.GetRegex().IsMatch("rem x"));

                var host = new GridHost();
                loaded.SettingsData = (SyntaxScheme)new VelneNo.Design.SchemeEditor().EditValue(host, host, loaded.SettingsData);
                Assert.Equal("##", loaded.SettingsData.Prefix);
                Assert.Equal("Keywords", loaded.SettingsData.GetTokenRule(0).Name);
                Assert.Equal("Comments", loaded.SettingsData.LineRuleArray[0].Name);
            }
            finally { File.Delete(file); }
        }

        // A line that starts inside a block comment stays in it past a match that sets no line
        // rule; only the closing match leaves it.
        [Fact]
        public void ALineStartingInABlockCommentStaysInItPastAMatchOfNoLineRule()
        {
            var scheme = new SyntaxScheme();
            scheme.TokenRuleArray = new[] { new SyntaxStyle { Name = "Comment" }, new SyntaxStyle { Name = "Note" } };
            var open = new SyntaxPattern { Name = "open", TokenIndex = 0, LineIndex = 1, AlternativeArray = new[] { "/\\*" } };
            var note = new SyntaxPattern { Name = "note", TokenIndex = 1, AlternativeArray = new[] { "TODO" } };
            var close = new SyntaxPattern { Name = "close", TokenIndex = 0, LineIndex = 0, AlternativeArray = new[] { "\\*/" } };
            scheme.LineRuleArray = new[]
            {
                new PatternFilter { Name = "Code", Items = new[] { open } },
                new PatternFilter { Name = "Comment", Items = new[] { note, close } }
            };
            var component = new SyntaxComponent { SettingsData = scheme };
            short[] cells = new short[20];
            Assert.Equal(1, component.BeginParsing(1, 0, "TODO later", ref cells));
            Assert.Equal(2, cells[0]);
            Assert.Equal(0, component.BeginParsing(1, 0, "TODO */ x", ref cells));
            Assert.Equal(1, component.BeginParsing(0, 0, "x /* TODO", ref cells));
        }

        [Fact]
        public void ExportsColouredHtmlAndRtf()
        {
            using (var form = new Form())
            {
                ChartModel editor = Show(form, "SELECT '<a>' FROM dual");
                editor.DrawToBitmap(new Bitmap(10, 10), new Rectangle(0, 0, 10, 10));
                var html = new StringWriter();
                Assert.True(new DocumentIO(editor, editor.Lines(), ReadMode.Binary).Save(html));
                Assert.Contains("<span style=\"color:Blue\">SELECT</span>", html.ToString());
                Assert.Contains("&lt;a&gt;", html.ToString());
                var rtf = new StringWriter();
                Assert.True(new DocumentIO(editor, editor.Lines(), ReadMode.Detect).Save(rtf));
                Assert.StartsWith("{\\rtf1", rtf.ToString());
                Assert.Contains("\\red0\\green0\\blue255;", rtf.ToString());
                // The RTF reader takes the text back out.
                editor.Text = "";
                Assert.True(new DocumentIO(editor, editor.Lines(), ReadMode.Detect).Load(new StringReader(rtf.ToString())));
                Assert.Equal("SELECT '<a>' FROM dual", editor.Text);
            }
        }
    }
}
