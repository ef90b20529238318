using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// The pages of the editor's page layout: in AlignMode.Right the text is laid out on pages of
	/// the chosen paper, one below the other; in the other modes there are no pages. It keeps the
	/// paper, margins and colours the pages (PageSetupPanel) read through IPageSettings.
	/// </summary>
	internal class PageGrid : IPageGrid, IPageSettings
	{
		private IEditorView view;
		private ArrayList pages = new ArrayList();
		private ArrayList undo = new ArrayList();
		private ArrayList redo = new ArrayList();
		private AlignMode alignment = AlignMode.Left;
		private PaperKind paperKind = PaperKind.Letter;
		private Size paperSize = new Size(850, 1100);
		private Margins margins = new Margins(100, 100, 100, 100);
		private bool landscape;
		private int current;
		private int updateCount;
		private IPrintLayout header;
		private IThemeSettings headerStyle;
		private IThemeSettings footerStyle;
		private Color foreColor = EditorDefaults.FrameColor;
		private Color backColor = EditorDefaults.PanelColor;
		private Color gridColor = EditorDefaults.FrameColor;
		private Color lineColor = EditorDefaults.ControlDarkColor;
		private bool visible = true;
		private bool bordered = true;
		private bool selectable = true;
		private Orientation margin;
		private TagFlags padding;
		private BorderFlags orientation;
		private LineChangedHandler changed;

		public PageGrid(IEditorView view)
		{
			this.view = view;
		}

		#region Pages

		public IEnumerator GetEnumerator()
		{
			return pages.GetEnumerator();
		}

		public int ItemCount()
		{
			return pages.Count;
		}

		int IPageGrid.SelectedCount()
		{
			return pages.Count == 0 ? 0 : 1;
		}

		void IPageGrid.ClearSelection()
		{
			current = 0;
		}

		void IPageGrid.AddItem(IPrintLayout page)
		{
			pages.Add(page);
			Changed();
		}

		void IPageGrid.InsertItem(IPrintLayout page, bool first)
		{
			pages.Insert(first ? 0 : Math.Min(current + 1, pages.Count), page);
			Changed();
		}

		public IPrintLayout CurrentItem()
		{
			// With no pages yet a page is made for the current paper, so callers always get one.
			if (pages.Count == 0)
			{
				return new PageSetupPanel(this);
			}
			return (IPrintLayout)pages[Math.Min(current, pages.Count - 1)];
		}

		int IPageGrid.IndexOfItem(IPrintLayout page)
		{
			return pages.IndexOf(page);
		}

		void IPageGrid.RemoveItem(IPrintLayout page)
		{
			pages.Remove(page);
			Changed();
		}

		void IPageGrid.ClearItems()
		{
			pages.Clear();
			current = 0;
			Changed();
		}

		/// <summary>The page under a client point, or -1.</summary>
		int IPageGrid.HitTestRow(Point pos)
		{
			for (int i = 0; i < pages.Count; i++)
			{
				if (((IPrintLayout)pages[i]).GetPageBounds(true).Contains(pos))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>The page that shows a text line.</summary>
		int IPageGrid.GetCellIndex(int line, int chr)
		{
			int lines = LinesPerPage();
			return pages.Count == 0 ? -1 : Math.Min(line / lines, pages.Count - 1);
		}

		int IPageGrid.HitTestColumn(Point pos)
		{
			return ((IPageGrid)this).HitTestRow(pos) < 0 ? -1 : 0;
		}

		/// <summary>The row of a text line on its page.</summary>
		int IPageGrid.GetCellOffset(int line, int chr)
		{
			return line % LinesPerPage();
		}

		int IPageGrid.Rows()
		{
			return pages.Count;
		}

		IPrintLayout IPageGrid.ItemAtPoint(Point pos)
		{
			int index = ((IPageGrid)this).HitTestRow(pos);
			return index < 0 ? null : (IPrintLayout)pages[index];
		}

		IPrintLayout IPageGrid.ItemAtCell(int line, int chr)
		{
			int index = ((IPageGrid)this).GetCellIndex(line, chr);
			return index < 0 ? CurrentItem() : (IPrintLayout)pages[index];
		}

		IPrintLayout IPageGrid.CellAtPoint(Point pos)
		{
			return ((IPageGrid)this).ItemAtPoint(pos);
		}

		IPrintLayout IPageGrid.CellAtIndex(int line, int chr)
		{
			return ((IPageGrid)this).ItemAtCell(line, chr);
		}

		IPrintLayout IPageGrid.FocusedItem()
		{
			return CurrentItem();
		}

		/// <summary>Paints the frames of the pages that cross the bounds.</summary>
		void IPageGrid.DrawItem(IGraphicsContext context, Rectangle bounds)
		{
			Color old = context.BorderColor;
			context.BorderColor = gridColor;
			foreach (IPrintLayout page in pages)
			{
				Rectangle r = page.GetPageBounds(true);
				if (r.IntersectsWith(bounds))
				{
					context.FrameRect(r);
				}
			}
			context.BorderColor = old;
		}

		void IPageGrid.ApplyPageSettings(PageSettings settings)
		{
			undo.Add(new object[] { paperKind, paperSize, margins, landscape });
			redo.Clear();
			paperKind = settings.PaperSize.Kind;
			paperSize = new Size(settings.PaperSize.Width, settings.PaperSize.Height);
			margins = (Margins)settings.Margins.Clone();
			landscape = settings.Landscape;
			Repaginate();
		}

		void IPageGrid.MoveFirst()
		{
			current = 0;
		}

		void IPageGrid.MoveLast()
		{
			current = Math.Max(pages.Count - 1, 0);
		}

		void IPageGrid.MovePrevious()
		{
			current = Math.Max(current - 1, 0);
		}

		void IPageGrid.MoveNext()
		{
			current = Math.Min(current + 1, Math.Max(pages.Count - 1, 0));
		}

		/// <summary>Goes back to the paper settings before the last ApplyPageSettings.</summary>
		void IPageGrid.Undo()
		{
			Swap(undo, redo);
		}

		void IPageGrid.Redo()
		{
			Swap(redo, undo);
		}

		private void Swap(ArrayList from, ArrayList to)
		{
			if (from.Count == 0)
			{
				return;
			}
			object[] state = (object[])from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			to.Add(new object[] { paperKind, paperSize, margins, landscape });
			paperKind = (PaperKind)state[0];
			paperSize = (Size)state[1];
			margins = (Margins)state[2];
			landscape = (bool)state[3];
			Repaginate();
		}

		void IPageGrid.Flush()
		{
			Repaginate();
		}

		IList IPageGrid.Columns()
		{
			return ArrayList.ReadOnly(pages);
		}

		public IPrintLayout GetItem(int index)
		{
			return index >= 0 && index < pages.Count ? (IPrintLayout)pages[index] : CurrentItem();
		}

		void IPageGrid.SetItem(int index, IPrintLayout value)
		{
			pages[index] = value;
			Changed();
		}

		public AlignMode Alignment()
		{
			return alignment;
		}

		public void Alignment(AlignMode value)
		{
			if (alignment != value)
			{
				alignment = value;
				Repaginate();
			}
		}

		PaperKind IPageGrid.PaperKind()
		{
			return paperKind;
		}

		void IPageGrid.PaperKind(PaperKind value)
		{
			paperKind = value;
			UpdatePaperSize(value, ref paperSize);
			Repaginate();
		}

		IPrintLayout IPageGrid.Header()
		{
			return header;
		}

		void IPageGrid.Header(IPrintLayout value)
		{
			header = value;
			Changed();
		}

		Color IPageGrid.ForeColor()
		{
			return foreColor;
		}

		void IPageGrid.ForeColor(Color value)
		{
			foreColor = value;
			Changed();
		}

		Color IPageGrid.BackColor()
		{
			return backColor;
		}

		void IPageGrid.BackColor(Color value)
		{
			backColor = value;
			Changed();
		}

		bool IPageGrid.Visible()
		{
			return visible;
		}

		void IPageGrid.Visible(bool value)
		{
			visible = value;
			Changed();
		}

		// No header or footer style object stands in the editor; these stay unset.
		IThemeSettings IPageGrid.HeaderStyle()
		{
			return headerStyle;
		}

		IThemeSettings IPageGrid.FooterStyle()
		{
			return footerStyle;
		}

		Orientation IPageGrid.Margins()
		{
			return margin;
		}

		void IPageGrid.Margins(Orientation value)
		{
			margin = value;
			Changed();
		}

		TagFlags IPageGrid.Padding()
		{
			return padding;
		}

		void IPageGrid.Padding(TagFlags value)
		{
			padding = value;
			Changed();
		}

		BorderFlags IPageGrid.Orientation()
		{
			return orientation;
		}

		void IPageGrid.Orientation(BorderFlags value)
		{
			orientation = value;
			Changed();
		}

		bool IPageGrid.Bordered()
		{
			return bordered;
		}

		void IPageGrid.Bordered(bool value)
		{
			bordered = value;
			Changed();
		}

		Color IPageGrid.GridColor()
		{
			return gridColor;
		}

		void IPageGrid.GridColor(Color value)
		{
			gridColor = value;
			Changed();
		}

		Color IPageGrid.LineColor()
		{
			return lineColor;
		}

		void IPageGrid.LineColor(Color value)
		{
			lineColor = value;
			Changed();
		}

		bool IPageGrid.Selectable()
		{
			return selectable;
		}

		void IPageGrid.Selectable(bool value)
		{
			selectable = value;
		}

		void IPageGrid.SubscribeChanged(LineChangedHandler handler)
		{
			changed = (LineChangedHandler)Delegate.Combine(changed, handler);
		}

		void IPageGrid.UnsubscribeChanged(LineChangedHandler handler)
		{
			changed = (LineChangedHandler)Delegate.Remove(changed, handler);
		}

		/// <summary>Height of all pages one below the other.</summary>
		public int TotalHeight()
		{
			return pages.Count == 0 ? 0 : ((IPrintLayout)pages[pages.Count - 1]).GetPageBounds(true).Bottom;
		}

		/// <summary>Width of a page.</summary>
		public int PageWidth()
		{
			return pages.Count == 0 ? 0 : ((IPrintLayout)pages[0]).GetPageBounds(true).Width;
		}

		private int LinesPerPage()
		{
			IPrintLayout page = CurrentItem();
			int lineHeight = Math.Max(view.Painter().LineHeight, 1);
			return Math.Max(page.get_PrintableArea().Height / lineHeight, 1);
		}

		/// <summary>Makes one page per page-full of display lines (page layout only).</summary>
		private void Repaginate()
		{
			pages.Clear();
			current = 0;
			if (alignment == AlignMode.Right)
			{
				int lines = Math.Max(view.DisplayLines().GetCount(), 1);
				a(0, (lines - 1) / LinesPerPage(), true);
			}
			Changed();
		}

		private void Changed()
		{
			if (updateCount > 0)
			{
				return;
			}
			if (changed != null)
			{
				changed(this, new TextEventArgs(string.Empty));
			}
			((EditorPanel)view).Invalidate();
		}

		#endregion

		#region Page settings

		public IEditorView GetEditorView()
		{
			return view;
		}

		public AlignMode GetLayoutMode()
		{
			return alignment;
		}

		public Color GetBorderColor()
		{
			return gridColor;
		}

		public Color GetShadowColor()
		{
			return lineColor;
		}

		public bool GetShowMargins()
		{
			return bordered;
		}

		public bool IsTransparent(bool page)
		{
			return (page ? backColor : view.BackColor).A < 255;
		}

		public int GetPageCount()
		{
			return pages.Count;
		}

		public IPrintLayout GetPage(int index)
		{
			return GetItem(index);
		}

		public bool GetLandscape()
		{
			return landscape;
		}

		public Margins GetMargins()
		{
			return margins;
		}

		public PaperKind GetPaperKind()
		{
			return paperKind;
		}

		public Size GetPaperSize()
		{
			return landscape ? new Size(paperSize.Height, paperSize.Width) : paperSize;
		}

		/// <summary>The size of a paper kind in hundredths of an inch; other kinds keep size.</summary>
		public void UpdatePaperSize(PaperKind kind, ref Size size)
		{
			switch (kind)
			{
				case PaperKind.Letter:
					size = new Size(850, 1100);
					break;
				case PaperKind.Legal:
					size = new Size(850, 1400);
					break;
				case PaperKind.A4:
					size = new Size(827, 1169);
					break;
				case PaperKind.A5:
					size = new Size(583, 827);
					break;
				case PaperKind.A3:
					size = new Size(1169, 1654);
					break;
				case PaperKind.Executive:
					size = new Size(725, 1050);
					break;
			}
		}

		public void UpdatePage(IPrintLayout page, bool immediate)
		{
			if (immediate)
			{
				Repaginate();
			}
			else
			{
				Changed();
			}
		}

		public void RefreshPage(IPrintLayout page)
		{
			((EditorPanel)view).Invalidate();
		}

		public int BeginUpdate()
		{
			return ++updateCount;
		}

		public int EndUpdate()
		{
			if (updateCount > 0 && --updateCount == 0)
			{
				Changed();
			}
			return updateCount;
		}

		/// <summary>The view's dots per inch.</summary>
		public Size GetResolution()
		{
			using (Graphics graphics = ((System.Windows.Forms.Control)view).CreateGraphics())
			{
				return new Size((int)graphics.DpiX, (int)graphics.DpiY);
			}
		}

		/// <summary>Makes sure pages first..last exist.</summary>
		public void a(int first, int last, bool force)
		{
			int lines = LinesPerPage();
			while (pages.Count <= last)
			{
				// Each page knows its place and the first and last text rows it shows.
				PageSetupPanel page = new PageSetupPanel(this);
				page.SetPageIndex(pages.Count);
				page.SetPageScale(pages.Count * lines);
				page.SetPageOffset((pages.Count + 1) * lines - 1);
				pages.Add(page);
			}
			if (force)
			{
				((EditorPanel)view).Invalidate();
			}
		}

		#endregion
	}
}
