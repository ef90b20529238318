/*
 * Keeps the paint style for matched brackets (text colour, outline colour, font style,
 * antialiasing) and forwards bracket characters, selection flags and selection queries to the
 * attached view's source, cast to ISelectionProvider. Style values live in fields here, and each
 * style setter stores a value only when it differs from the current one. A stored change repaints
 * the view only when a view is attached and its selection flags are not None. Everything forwarded
 * returns false, null or None, or is dropped, when no view is attached. BracketPaintMemento takes
 * a snapshot of all of this, holds colours as text through ColorCodec, and writes the snapshot
 * back through the same setters.
 */
namespace VelneNo.Editor {
	using VelneNo.Syntax;

	using System;
	using System.Drawing;

	/// <summary>
	/// Контейнер для хранения и передачи настроек подсветки парных элементов.
	/// </summary>
	internal class BracketPaintSettings : IPaintSettings, ISelectionProvider {
		/// <summary>
		/// Starts false, the same value ResetAntialiased restores.
		/// </summary>
		private bool antialiased;
		/// <summary>
		/// May be null; every forwarding member checks it first and then returns false, null or
		/// TextFlags.None, or does nothing.
		/// </summary>
		private IEditorView view;

		/// <summary>
		/// Initial values equal the defaults that the Reset methods restore and the Is...Changed
		/// methods compare against.
		/// </summary>
		private Color color = EditorDefaults.TextColor;
		private Color outlineColor = EditorDefaults.NoColor;
		private FontStyle fontStyle = EditorDefaults.BoldStyle;

		public BracketPaintSettings(IEditorView view) {
			this.view = view;
		}
		
		protected void InvalidateView() {
			// CurrentSelectionFlags already yields None without a view, so a repaint needs both an
			// attached view and non-None selection flags on its source; when the flags are None,
			// style changes are stored without a repaint.
			if (this.CurrentSelectionFlags() != TextFlags.None && this.view != null) {
				((VelneNo.Common.EditorPanel) this.view).Invalidate();
			}
		}

		/// <summary>
		/// Сравнивает массивы char[].
		/// </summary>
		/// <param name="first">Буфер.</param>
		/// <param name="second">Буфер.</param>
		/// <returns>Результат сравнения.</returns>
		protected bool CharArraysEqual(char[] first, char[] second) {
			// Arrays of different length are unequal at once, and two empty arrays compare equal
			// because the loop never runs. Example: ['(', '['] against ['(', '{'] has equal length
			// 2, matches at index 0, differs at index 1, and returns false.
			bool flag = first.Length == second.Length;

			if (flag) {
				for (int i = 0; i < first.Length; i++) {
					flag = (first[i] == second[i]);

					if (!flag) {
						break;
					}
				}
			}

			return flag;
		}
		
		/// <summary>
		/// Загружает настройки из посланного объекта.
		/// </summary>
		/// <param name="source">Принимаемый настройки объект.</param>
		public void CopyPaintSettings(IPaintSettings source) {
			// Each setter ignores unchanged values, so only differing settings can repaint.
			// Selection flags are copied after the styles, so repaint decisions during this copy
			// use the flags the view had before it.
			this.SetPaintColor(source.ForeColor());
			// On this class the interface method PaintColor returns the outline colour, which is
			// why its result feeds SetPaintOutline.
			this.SetPaintOutline(source.PaintColor());
			this.SetPaintFontStyle(source.PaintFontStyle());
			// Bracket sets are not stored in this object; they go straight to the view source, so
			// they are dropped when no view is attached.
			this.SetWordSeparators(source.OpenBrackets());
			this.SetBreakCharacters(source.CloseBrackets());
			this.SetSelectionFlags(source.SelectionFlags());
			this.SetPaintAntialiased(source.IsPaintAntialiased());
		}
		
		/// <summary>
		/// Reset members restore the defaults the fields start with, each through its setter, so a
		/// real change can still repaint.
		/// </summary>
		public virtual void ClearSelectionRects() {
			this.SetSelectionFlags(TextFlags.None);
		}

		public virtual void SelectAllRegions() {
			this.SetBreakCharacters(EditorDefaults.CloseBrackets);
		}

		void ISelectionProvider.InvertRegions() {
			this.SelectAllRegions();
		}

		public virtual void InvertRegions() {
			this.SetWordSeparators(EditorDefaults.OpenBrackets);
		}

		void ISelectionProvider.SelectAllRegions() {
			this.InvertRegions();
		}
		
		public virtual void h() {
			this.SetPaintColor(EditorDefaults.TextColor);
		}

		public virtual void ResetOutlineColor() {
			this.SetPaintOutline(EditorDefaults.NoColor);
		}

		void IPaintSettings.i() {
			this.ResetOutlineColor();
		}

		public virtual void ResetAntialiased() {
			this.SetPaintAntialiased(false);
		}

		void IPaintSettings.k() {
			this.ResetAntialiased();
		}

		public virtual void ResetFontStyle() {
			this.SetPaintFontStyle(EditorDefaults.BoldStyle);
		}

		void IPaintSettings.j() {
			this.ResetFontStyle();
		}
		
		/// <summary>
		/// True when the colour differs from the default; the outline and font-style checks below
		/// use the same test against their own defaults.
		/// </summary>
		public bool IsPaintColorChanged() {
			return this.color != EditorDefaults.TextColor;
		}

		public bool IsOutlineColorChanged() {
			return this.outlineColor != EditorDefaults.NoColor;
		}

		public bool IsFontStyleChanged() {
			return this.fontStyle != EditorDefaults.BoldStyle;
		}

		/// <summary>
		/// Each selection query passes its ref arguments to the view source and returns that
		/// result; without a view it returns false and leaves the arguments untouched.
		/// </summary>
		public bool ClampCaret(ref Point pos) {
			if (this.view == null) {
				return false;
			}

			return ((ISelectionProvider) this.view.Source()).ClampCaret(ref pos);
		}

		public bool GetSelectionRange(ref int col, ref int row) {
			if (this.view == null) {
				return false;
			}

			return ((ISelectionProvider) this.view.Source()).GetSelectionRange(ref col, ref row);
		}

		public bool GetSelectionAnchorPoint(ref Point pos) {
			if (this.view == null) {
				return false;
			}

			return ((ISelectionProvider) this.view.Source()).GetSelectionAnchorPoint(ref pos);
		}

		public bool GetSelectionAnchor(ref int col, ref int row) {
			if (this.view == null) {
				return false;
			}

			return ((ISelectionProvider) this.view.Source()).GetSelectionAnchor(ref col, ref row);
		}
		
		public void SetSelectionRects(Rectangle[] rects) {
			if (this.view != null) {
				((ISelectionProvider) this.view.Source()).SetSelectionRects(rects);
			}
		}
		
		public void RefreshSelection() {
			if (this.view != null) {
				((ISelectionProvider) this.view.Source()).ClearHighlights();
			}
		}

		void ISelectionProvider.ClearHighlights() {
			this.RefreshSelection();
		}
		
		/// <summary>
		/// True only when brace matching is on for the view, read through a ChartModel cast, and
		/// the view source's opening brackets differ from EditorDefaults.OpenBrackets;
		/// PaintFontStyle makes the same test for closing brackets.
		/// </summary>
		public bool PaintColor() {
			return ((ChartModel) this.view).IsBraceMatchingEnabled() && !this.CharArraysEqual(this.OpenBrackets(), EditorDefaults.OpenBrackets);
		}

		public bool PaintFontStyle() {
			return ((ChartModel) this.view).IsBraceMatchingEnabled() && !this.CharArraysEqual(this.CloseBrackets(), EditorDefaults.CloseBrackets);
		}
		
		public char[] OpenBrackets() {
			return this.view == null ? null : ((ISelectionProvider) this.view.Source()).OpenBrackets();
		}

		public void SetWordSeparators(char[] chars) {
			if (this.view != null) {
				((ISelectionProvider) this.view.Source()).SetWordSeparators(chars);
			}
		}
		
		public char[] CloseBrackets() {
			return this.view == null ? null : ((ISelectionProvider) this.view.Source()).CloseBrackets();
		}

		public void SetBreakCharacters(char[] chars) {
			if (this.view != null) {
				((ISelectionProvider) this.view.Source()).SetBreakCharacters(chars);
			}
		}
		
		/// <summary>
		/// InvalidateView reads this to decide whether a style change repaints.
		/// </summary>
		public TextFlags CurrentSelectionFlags() {
			return this.view == null ? TextFlags.None : ((ISelectionProvider) this.view.Source()).SelectionFlags();
		}

		TextFlags ISelectionProvider.SelectionFlags() {
			return this.CurrentSelectionFlags();
		}

		public void SetSelectionFlags(TextFlags value) {
			if (this.view != null) {
				((ISelectionProvider) this.view.Source()).SetSelectionFlags(value);
			}
		}
		
		public Color ForeColor() {
			return this.color;
		}

		/// <summary>
		/// Because of the equality check, setting the current value again never repaints.
		/// </summary>
		public void SetPaintColor(Color value) {
			if (this.color != value) {
				this.color = value;
				this.InvalidateView();
			}
		}

		public Color OutlineColor() {
			return this.outlineColor;
		}

		/// <summary>
		/// Through the interface, PaintColor exposes the outline colour and PaintFontStyle exposes
		/// TextFontStyle.
		/// </summary>
		Color IPaintSettings.PaintColor() {
			return this.OutlineColor();
		}

		public void SetPaintOutline(Color value) {
			if (this.outlineColor != value) {
				this.outlineColor = value;
				this.InvalidateView();
			}
		}

		public bool IsPaintAntialiased() {
			return this.antialiased;
		}

		public void SetPaintAntialiased(bool value) {
			if (this.antialiased != value) {
				this.antialiased = value;
				this.InvalidateView();
			}
		}

		public FontStyle TextFontStyle() {
			return this.fontStyle;
		}

		FontStyle IPaintSettings.PaintFontStyle() {
			return this.TextFontStyle();
		}

		public void SetPaintFontStyle(FontStyle value) {
			if (this.fontStyle != value) {
				this.fontStyle = value;
				this.InvalidateView();
			}
		}
		
		/// <summary>
		/// Возвращает объект со всеми настройками.
		/// </summary>
		public object CreateMemento() {
			// The memento is bound to this object and filled at once, so it holds the current
			// style and view-source values; RestoreMemento casts its argument back to
			// BracketPaintMemento, so only objects from here are accepted.
			BracketPaintMemento memento = new BracketPaintMemento(this);
			memento.Load();
			return memento;
		}

		/// <summary>
		/// Загружает настройки из сохранённого объекта.
		/// </summary>
		/// <param name="memento">Принимаемый настройки объект.</param>
		public void RestoreMemento(object memento) {
			((BracketPaintMemento) memento).Apply(this); 
		}
	}

	/// <summary>
	/// Контейнер для хранения и передачи настроек подсветки парных элементов.
	/// </summary>
	internal class BracketPaintMemento {
		/// <summary>
		/// These defaults apply to a memento made without an owner; Load overwrites all of them.
		/// </summary>
		private char[] openBrackets = EditorDefaults.OpenBrackets;
		private char[] closeBrackets = EditorDefaults.CloseBrackets;
		private TextFlags flags;

		/// <summary>
		/// Colours are kept as text from ColorCodec.ToText and turned back with ColorCodec.FromText
		/// when applied.
		/// </summary>
		private string textColor = EditorDefaults.TextColor.Name;
		private string outlineColor = string.Empty;
		private FontStyle fontStyle = EditorDefaults.BoldStyle;
		private bool antialiased;

		/// <summary>
		/// When set, every getter reads the owner's live value instead of the field, and every
		/// setter writes both the field and the owner.
		/// </summary>
		private BracketPaintSettings owner;

		public BracketPaintMemento() {
		}

		public BracketPaintMemento(BracketPaintSettings settings) : this() {
			this.owner = settings;
		}
		
		/// <summary>
		/// Загружает настройки из связанного объекта.
		/// </summary>
		public virtual void Load() {
			// An unbound memento keeps its defaults.
			if (this.owner == null) {
				return;
			}

			// With owner set, each getter returns the owner's current value, which is then copied
			// into the field.
			this.openBrackets = this.OpenBrackets();
			this.closeBrackets = this.CloseBrackets();
			this.flags = this.Flags();
			this.textColor = this.TextColor();
			this.outlineColor = this.OutlineColor();
			this.fontStyle = this.TextFontStyle();
			this.antialiased = this.Antialiased();
		}

		/// <summary>
		/// Сохраняет настройки в посланном объекте.
		/// </summary>
		/// <param name="settings">Принимаемый настройки объект.</param>
		public virtual void Apply(BracketPaintSettings settings) {
			// Binding to the target first makes each setter below forward its stored value to it.
			this.owner = settings;

			this.OpenBrackets(this.openBrackets);
			this.CloseBrackets(this.closeBrackets);
			// Flags are restored before the style values, so the repaint check in each style
			// setter already sees the restored flags.
			this.Flags(this.flags);
			this.TextColor(this.textColor);
			this.OutlineColor(this.outlineColor);
			this.TextFontStyle(this.fontStyle);
			this.Antialiased(this.antialiased);
		}
		
		public char[] OpenBrackets() {
			return this.owner == null ? this.openBrackets : this.owner.OpenBrackets();
		}

		/// <summary>
		/// The field is updated even when unbound, so an owner-less memento can be filled through
		/// setters and applied later.
		/// </summary>
		public void OpenBrackets(char[] value) {
			this.openBrackets = value;

			if (this.owner != null) {
				this.owner.SetWordSeparators(value);
			}
		}
		
		public char[] CloseBrackets() {
			return this.owner == null ? this.closeBrackets : this.owner.CloseBrackets();
		}

		public void CloseBrackets(char[] value) {
			this.closeBrackets = value;

			if (this.owner != null) {
				this.owner.SetBreakCharacters(value);
			}
		}
		
		public TextFlags Flags() {
			return this.owner == null ? this.flags : this.owner.CurrentSelectionFlags();
		}

		public void Flags(TextFlags value) {
			this.flags = value;

			if (this.owner != null) {
				this.owner.SetSelectionFlags(value);
			}
		}
		
		public string TextColor() {
			return this.owner == null ? this.textColor : ColorCodec.ToText(this.owner.ForeColor());
		}

		public void TextColor(string value) {
			this.textColor = value;

			if (this.owner != null) {
				this.owner.SetPaintColor(ColorCodec.FromText(value));
			}
		}

		public string OutlineColor() {
			return this.owner == null ? this.outlineColor : ColorCodec.ToText(this.owner.OutlineColor());
		}

		public void OutlineColor(string value) {
			this.outlineColor = value;

			if (this.owner != null) {
				this.owner.SetPaintOutline(ColorCodec.FromText(value));
			}
		}

		public FontStyle TextFontStyle() {
			return this.owner == null ? this.fontStyle : this.owner.TextFontStyle();
		}

		public void TextFontStyle(FontStyle value) {
			this.fontStyle = value;

			if (this.owner != null) {
				this.owner.SetPaintFontStyle(value);
			}
		}

		public bool Antialiased() {
			return this.owner == null ? this.antialiased : this.owner.IsPaintAntialiased();
		}

		public void Antialiased(bool value) {
			this.antialiased = value;

			if (this.owner != null) {
				this.owner.SetPaintAntialiased(value);
			}
		}
	}
}
