using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// The editor control hands the caret, mode, file and rendering members of IEditorView on to
	/// the document, its lines and the line painter.
	/// </summary>
	internal partial class ChartModel
	{
		void ICaretHost.MoveCaretTo(int x, int y)
		{
			((ICaretHost)source).MoveCaretTo(x, y);
		}

		void ICaretHost.ExtendCaretTo(int x, int y)
		{
			((ICaretHost)source).ExtendCaretTo(x, y);
		}

		void ICaretHost.MoveCaretToPoint(Point position)
		{
			((ICaretHost)source).MoveCaretToPoint(position);
		}

		void ICaretHost.SetCaretLine(int line)
		{
			((ICaretHost)source).SetCaretLine(line);
		}

		void ICaretHost.SetCaretColumn(int column)
		{
			((ICaretHost)source).SetCaretColumn(column);
		}

		void ICaretHost.ClampCaret(ref Point position)
		{
			((ICaretHost)source).ClampCaret(ref position);
		}

		int ICaretHost.CaretLineAt(Point position)
		{
			return ((ICaretHost)source).CaretLineAt(position);
		}

		Point ICaretHost.CaretPointAt(int index)
		{
			return ((ICaretHost)source).CaretPointAt(index);
		}

		void ICaretHost.ShowCaret()
		{
			((ICaretHost)source).ShowCaret();
		}

		DrawOptions ICaretHost.CaretStyle()
		{
			return ((ICaretHost)source).CaretStyle();
		}

		void ICaretHost.SetCaretStyle(DrawOptions value)
		{
			((ICaretHost)source).SetCaretStyle(value);
		}

		Point ICaretHost.CaretPosition()
		{
			return ((ICaretHost)source).CaretPosition();
		}

		void ICaretHost.SetCaretPosition(Point value)
		{
			((ICaretHost)source).SetCaretPosition(value);
		}

		void IEditorModes.ClearMaxLength()
		{
			((IEditorModes)source).ClearMaxLength();
		}

		void IEditorModes.ClearOverwrite()
		{
			((IEditorModes)source).ClearOverwrite();
		}

		void IEditorModes.ClearReadOnly()
		{
			((IEditorModes)source).ClearReadOnly();
		}

		void IEditorModes.ClearSingleLine()
		{
			((IEditorModes)source).ClearSingleLine();
		}

		void IEditorModes.MaxLength(int value)
		{
			((IEditorModes)source).MaxLength(value);
		}

		int IEditorModes.MaxLength2()
		{
			return ((IEditorModes)source).MaxLength2();
		}

		void IEditorModes.ResetTabMode()
		{
			((IEditorModes)source).ResetTabMode();
		}

		bool IEditorModes.Modified
		{
			get { return ((IEditorModes)source).Modified; }
			set { ((IEditorModes)source).Modified = value; }
		}

		bool IEditorModes.OverwriteMode
		{
			get { return ((IEditorModes)source).OverwriteMode; }
			set { ((IEditorModes)source).OverwriteMode = value; }
		}

		bool IEditorModes.ReadOnly
		{
			get { return ((IEditorModes)source).ReadOnly; }
			set { ((IEditorModes)source).ReadOnly = value; }
		}

		bool IEditorModes.SingleLine
		{
			get { return ((IEditorModes)source).SingleLine; }
			set { ((IEditorModes)source).SingleLine = value; }
		}

		SearchOptions IEditorModes.TabMode
		{
			get { return ((IEditorModes)source).TabMode; }
		}

		bool ITextSource.ReadLine(string name)
		{
			return ((ITextSource)Lines()).ReadLine(name);
		}

		bool ITextSource.LoadFromReader(System.IO.TextReader reader)
		{
			return ((ITextSource)Lines()).LoadFromReader(reader);
		}

		bool ITextSource.Load(Stream stream, Encoding encoding)
		{
			return ((ITextSource)Lines()).Load(stream, encoding);
		}

		bool ITextSource.Load(string file, Encoding encoding)
		{
			return ((ITextSource)Lines()).Load(file, encoding);
		}

		bool ITextSource.Load(Stream stream)
		{
			return ((ITextSource)Lines()).Load(stream);
		}

		bool ITextSink.WriteLine(string name)
		{
			return ((ITextSink)Lines()).WriteLine(name);
		}

		bool ITextSink.SaveToWriter(System.IO.TextWriter writer)
		{
			return ((ITextSink)Lines()).SaveToWriter(writer);
		}

		bool ITextSink.Save(Stream stream, Encoding encoding)
		{
			return ((ITextSink)Lines()).Save(stream, encoding);
		}

		bool IFileSaver.SaveToPath(string path, ReadMode mode)
		{
			return ((IFileSaver)Lines()).SaveToPath(path, mode);
		}

		bool IFileSaver.SaveToPathWithEncoding(string path, ReadMode mode, Encoding encoding)
		{
			return ((IFileSaver)Lines()).SaveToPathWithEncoding(path, mode, encoding);
		}

		bool IFileSaver.SaveToWriter(TextWriter writer, ReadMode mode)
		{
			return ((IFileSaver)Lines()).SaveToWriter(writer, mode);
		}

		bool IFileSaver.SaveToStream(Stream stream, ReadMode mode)
		{
			return ((IFileSaver)Lines()).SaveToStream(stream, mode);
		}

		bool IFileSaver.SaveToStreamWithEncoding(Stream stream, ReadMode mode, Encoding encoding)
		{
			return ((IFileSaver)Lines()).SaveToStreamWithEncoding(stream, mode, encoding);
		}

		bool IRegexMatcher.MatchAt(string text, SearchOptions2 options, Regex regex, ref Point position, out int length, out Match match)
		{
			return ((IRegexMatcher)Lines()).MatchAt(text, options, regex, ref position, out length, out match);
		}

		void IRenderHost.RenderSurface(IGraphicsContext graphics, int line, int column, Point location, Rectangle clip, bool selected)
		{
			((IRenderHost)renderer).RenderSurface(graphics, line, column, location, clip, selected);
		}

		void IRenderHost.RenderAt(int line, Point location, Rectangle clip)
		{
			((IRenderHost)renderer).RenderAt(line, location, clip);
		}

		void IRenderHost.RenderText(int line, string text, short[] colors, Point location, Rectangle clip)
		{
			((IRenderHost)renderer).RenderText(line, text, colors, location, clip);
		}

		int IRenderHost.MeasureSpan(int line, int start, int length)
		{
			return ((IRenderHost)renderer).MeasureSpan(line, start, length);
		}

		int IRenderHost.MeasureSpanOut(int line, int start, int length, int width, out int count, bool exact)
		{
			return ((IRenderHost)renderer).MeasureSpanOut(line, start, length, width, out count, exact);
		}

		int IRenderHost.MeasureText(string text, short[] colors, int start, int length)
		{
			return ((IRenderHost)renderer).MeasureText(text, colors, start, length);
		}

		int IRenderHost.MeasureTextOut(string text, short[] colors, int start, int length, int width, out int count, bool exact)
		{
			return ((IRenderHost)renderer).MeasureTextOut(text, colors, start, length, width, out count, exact);
		}

		bool IRenderHost.HitTestRender(IGraphicsContext graphics, Rectangle bounds, ScrollMode scrollMode, StyleFlags style, TokenState state)
		{
			return ((IRenderHost)renderer).HitTestRender(graphics, bounds, scrollMode, style, state);
		}

		void IRenderHost.BeginRender()
		{
			((IRenderHost)renderer).BeginRender();
		}

		void IRenderHost.EndRender()
		{
			((IRenderHost)renderer).EndRender();
		}

		bool IRenderHost.IsRenderEnabled()
		{
			return ((IRenderHost)renderer).IsRenderEnabled();
		}

		void IRenderHost.SetRenderEnabled(bool value)
		{
			((IRenderHost)renderer).SetRenderEnabled(value);
		}

		bool IRenderHost.IsRenderDirty()
		{
			return ((IRenderHost)renderer).IsRenderDirty();
		}

		void IRenderHost.SetRenderDirty(bool value)
		{
			((IRenderHost)renderer).SetRenderDirty(value);
		}

		IParseContext IRenderHost.RenderMode()
		{
			return ((IRenderHost)renderer).RenderMode();
		}

		void IRenderHost.SetRenderMode(IParseContext value)
		{
			((IRenderHost)renderer).SetRenderMode(value);
		}

		void IRenderHost.AddRenderListener(ItemEventHandler handler)
		{
			((IRenderHost)renderer).AddRenderListener(handler);
		}

		void IRenderHost.RemoveRenderListener(ItemEventHandler handler)
		{
			((IRenderHost)renderer).RemoveRenderListener(handler);
		}
	}
}
