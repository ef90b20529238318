using System;
using System.ComponentModel;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// The editor control: shows the document, highlights it with the parser that is set, takes
	/// keys and mouse, scrolls, selects and hosts the gutter.
	/// </summary>
	[ToolboxItem(true)]
	internal partial class ChartModel : Control
	{
		private ITextDocument source;
		private IDocumentView displayLines;
		private ICommandSink selection;
		private IGraphicsContext painter;
		private IHighlightLayout outlining;
		private IScrollableText scrolling;
		private IPageGrid pages;
		private IGutter gutter;
		private IDrawingSurface margin;
		private IPanelState lineSeparator;
		private IPaintSettings braces;
		private IRecordView hyperText;
		private IFindHost spelling;
		private ICharSettings whiteSpace;
		private IKeyBindings keyBindings;
		private ISeriesList lexStyles;
		private IPrintJob printing;

		public ChartModel()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			BackColor = System.Drawing.SystemColors.Window;
			ForeColor = System.Drawing.SystemColors.WindowText;
			Cursor = Cursors.IBeam;
			// Things dragged onto the view reach its DragOver/DragDrop handlers (the SSIS source
			// editor drops browser items on the query).
			AllowDrop = true;
			painter = new GdiRenderer();
			source = new TextEditor();
			source.SetDocumentLanguage(this);
			((VelneNo.Syntax.IParseEvents)source).AddChanged(this);
			displayLines = new TextBuffer(this, source.DocumentEncoding());
			outlining = (IHighlightLayout)displayLines;
			selection = new SelectionController(this);
			gutter = new GutterControl(this);
			scrolling = new RichTextScrollManager(this);
			margin = new RulerStyle(this);
			lineSeparator = new LineHighlight(this);
			whiteSpace = new WhiteSpaceSettings(this);
			braces = new BracketPaintSettings(this);
			hyperText = new HyperTextSettings(this);
			spelling = new FindHighlightSettings(this);
			keyBindings = new KeyBindingMap(this);
			lexStyles = new SeriesList(this);
			pages = new PageGrid(this);
			printing = new EditorPrintService(this);
			renderer = new SyntaxLinePainter(painter, this);
			// Child scroll bars (ScrollBar controls) rather than the window's native ones: they run
			// on any WinForms and the manager lays them out and keeps their range and value.
			((RichTextScrollManager)scrolling).set_Alignment(((RichTextScrollManager)scrolling).get_Options() & ~SelectionFlags.Flag4);
		}

		public ChartModel(IContainer container) : this()
		{
			container.Add(this);
		}

		/// <summary>The document shown, with its text, undo list and parser.</summary>
		public ITextDocument Source()
		{
			return source;
		}

		/// <summary>The document's text lines.</summary>
		public IDocumentNodes Lines()
		{
			return source.DocumentEncoding();
		}

		/// <summary>The lines as displayed (wrapped, folded).</summary>
		public IDocumentView DisplayLines()
		{
			return displayLines;
		}

		public ICommandSink Selection()
		{
			return selection;
		}

		public IGraphicsContext Painter()
		{
			return painter;
		}

		public IHighlightLayout Outlining()
		{
			return outlining;
		}

		public IScrollableText Scrolling()
		{
			return scrolling;
		}

		public IPageGrid Pages()
		{
			return pages;
		}

		public IGutter Gutter()
		{
			return gutter;
		}

		public IDrawingSurface Margin()
		{
			return margin;
		}

		public IPanelState LineSeparator()
		{
			return lineSeparator;
		}

		public IPaintSettings Braces()
		{
			return braces;
		}

		public IRecordView HyperText()
		{
			return hyperText;
		}

		public IFindHost Spelling()
		{
			return spelling;
		}

		public ICharSettings WhiteSpace()
		{
			return whiteSpace;
		}

		public IKeyBindings KeyBindings()
		{
			return keyBindings;
		}

		public ISeriesList LexStyles()
		{
			return lexStyles;
		}

		public IPrintJob Printing()
		{
			return printing;
		}
	}
}
