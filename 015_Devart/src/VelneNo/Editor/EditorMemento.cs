/*
 * Captures and restores the full state of a TextEditor: text, caret position, edit and view flags,
 * undo settings, bookmarks, styled ranges, bracket characters, syntax component state and editor
 * options. Each getter reads the live editor when an owner is bound and the stored field
 * otherwise, and each setter stores the value and also forwards it to the owner. Load copies live
 * values into the fields of a memento made with an editor. Apply binds a target editor and pushes
 * every field back between a FindBufferIndex call and EndEdit.
 */
namespace VelneNo.Editor {
	using VelneNo.Syntax;

	using System.Drawing;

	/// <summary>
	/// Контейнер для хранения и передачи настроек редактора.
	/// </summary>
	internal class EditorMemento {
		/// <summary>
		/// Null for a memento built without an editor; Apply sets it.
		/// </summary>
		private TextEditor owner;

		private string text;
		private Point position;
		private DrawOptions editOptions;
		private bool readOnly;
		private bool overwriteMode;
		private SearchOptions tabMode;
		private Bookmark[] items;
		private RangeStyle[] ranges;
		private ChangeFlags undoPolicy;
		private int undoLimit;
		private bool wordWrap;
		private bool bracketMatch;
		private int maxLength;
		private VelneNo.Syntax.ComponentState syntaxState;
		private EditorOptions options;
		private TextFlags bracketMode;
		private char[] openBrackets;
		private char[] closeBrackets;

		/// <summary>
		/// The arrays start empty rather than null because Apply walks the items and ranges with
		/// foreach, which fails on null.
		/// </summary>
		public EditorMemento() {
			this.editOptions = EditorDefaults.ViewModeFlagsValue;
			this.tabMode = EditorDefaults.MarkerStyleFlagsValue;
			this.items = new Bookmark[0];
			this.ranges = new RangeStyle[0];
			this.undoPolicy = EditorDefaults.PrintOptionFlagsValue;
			this.openBrackets = new char[0];
			this.closeBrackets = new char[0];
		}

		public EditorMemento(TextEditor editor) : this() {
			this.owner = editor;
		}
		
		/// <summary>
		/// Загружает настройки из связанного редактора.
		/// </summary>
		public virtual void Load() {
			if (this.owner == null) {
				return;
			}

			// With owner bound, each getter below returns the editor's current value into the
			// field.
			this.text = this.Text();
			this.position = this.Position();
			this.items = this.Items();
			this.ranges = this.Ranges();
			this.editOptions = this.EditOptions();
			this.readOnly = this.ReadOnly();
			this.overwriteMode = this.OverwriteMode();
			this.tabMode = this.TabMode();
			this.undoPolicy = this.UndoPolicy();
			this.undoLimit = this.UndoLimit();
			this.wordWrap = this.WordWrap();
			this.bracketMatch = this.BracketMatch();
			this.bracketMode = this.BracketMode();
			this.maxLength = this.MaxLength();
			this.syntaxState = this.SyntaxState();
			this.options = this.Options();

			// The syntax state captures the component when it is made; the options object is
			// read first and then told to capture its own contents, so both hold data
			// independent of the editor.
			if (this.options != null) {
				this.options.Pull();
			}

			this.openBrackets = this.OpenBrackets();
			this.closeBrackets = this.CloseBrackets();
		}

		/// <summary>
		/// Сохраняет настройки в посланном объекте.
		/// </summary>
		/// <param name="editor"> Принимаемый настройки объект. </param>
		public virtual void Apply(TextEditor editor) {
			this.owner = editor;
			// Called before the first setter and matched by EndEdit in the finally block, so
			// EndEdit runs even when one of the setters throws.
			editor.FindBufferIndex(TokenKind.Update);
			try {
				// Text is applied first, so the caret, bookmark and range setters that follow work
				// on the restored content.
				this.Text(this.text);
				this.Position(this.position);
				this.EditOptions(this.editOptions);
				this.ReadOnly(this.readOnly);
				this.OverwriteMode(this.overwriteMode);
				this.TabMode(this.tabMode);
				this.UndoPolicy(this.undoPolicy);
				this.UndoLimit(this.undoLimit);
				this.WordWrap(this.wordWrap);
				this.BracketMatch(this.bracketMatch);
				// SyntaxState and Options ignore null values, so a null captured value leaves that
				// part of the target editor unchanged.
				this.SyntaxState(this.syntaxState);
				this.Options(this.options);
				this.BracketMode(this.bracketMode);
				this.MaxLength(this.maxLength);
				this.Items(this.items);
				this.Ranges(this.ranges);
				this.OpenBrackets(this.openBrackets);
				this.CloseBrackets(this.closeBrackets);
			}
			finally {
				editor.EndEdit();
			}
		}
		
		public TextFlags BracketMode() {
			return this.owner == null ? this.bracketMode : this.owner.BracketMode();
		}

		public void BracketMode(TextFlags value) {
			this.bracketMode = value;

			if (this.owner != null) {
				// The bracket mode is written as the editor's selection flags.
				this.owner.SetSelectionFlags(value);
			}
		}
		
		public int MaxLength() {
			return this.owner == null ? this.maxLength : this.owner.MaxLength2();
		}

		public void MaxLength(int value) {
			this.maxLength = value;

			if (this.owner != null) {
				this.owner.MaxLength(value);
			}
		}

		public string Text() {
			return this.owner == null ? this.text : this.owner.CanRedo();
		}

		public void Text(string value) {
			this.text = value;
			
			if (this.owner != null) {
				this.owner.FindDocumentText(value);
			}
		}
		
		public Point Position() {
			return this.owner == null ? this.position : this.owner.HistoryDepth();
		}

		public void Position(Point value) {
			this.position = value;

			if (this.owner != null) {
				this.owner.SetCaretPosition(value);
			}
		}
		
		public Bookmark[] Items() {
			if (this.owner != null) {
				// The array is sized from the collection's Count and filled by index. Items that
				// implement IStringSettings keep their title, subtitle and footer; other items get
				// three nulls, so every entry in the result is a Bookmark.
				Bookmark[] result = new Bookmark[this.owner.CursorColumn().Count];

				for (int i = 0; i < this.owner.CursorColumn().Count; i++) {
					IViewportInfo item = this.owner.CursorColumn().ItemAt(i);

					if (item is IStringSettings) {
						result[i] = new Bookmark(item.ViewportWidth(), item.ViewportHeight(), item.ViewportScroll(), ((IStringSettings) item).Title(), ((IStringSettings) item).Subtitle(), ((IStringSettings) item).Footer());
					}
					else {
						result[i] = new Bookmark(item.ViewportWidth(), item.ViewportHeight(), item.ViewportScroll(), (string) null, (string) null, (string) null);
					}
				}

				return result;
			}
			else {
				return this.items;
			}
		}

		public void Items(Bookmark[] value) {
			this.items = value;

			if (this.owner != null) {
				// Clearing first leaves the collection holding exactly the entries passed in.
				this.owner.CursorColumn().Clear();
				
				// The foreach casts each Bookmark to IStringSettings. Entries whose three strings
				// are all null are re-created as TokenPosition with only width, height and scroll,
				// and the others as Bookmark. Example: a bookmark captured from a plain item comes
				// back as a TokenPosition.
				foreach (IStringSettings item in value) {
					if (item.Title() != null || item.Subtitle() != null || item.Footer() != null) {
						this.owner.CursorColumn().Add(new Bookmark(((IViewportInfo) item).ViewportWidth(), ((IViewportInfo) item).ViewportHeight(), ((IViewportInfo) item).ViewportScroll(), item.Title(), item.Subtitle(), item.Footer()));
					}
					else {
						this.owner.CursorColumn().Add(new TokenPosition(((IViewportInfo) item).ViewportWidth(), ((IViewportInfo) item).ViewportHeight(), ((IViewportInfo) item).ViewportScroll()));
					}
				}
			}
		}

		public RangeStyle[] Ranges() {
			if (this.owner != null) {
				RangeStyle[] result = new RangeStyle[this.owner.CursorLine().Count];

				for (int i = 0; i < this.owner.CursorLine().Count; i++) {
					result[i] = ((RowCollection) this.owner.CursorLine()).ElementAt(i);
				}

				return result;
			}
			else {
				return this.ranges;
			}
		}

		public void Ranges(RangeStyle[] value) {
			this.ranges = value;

			if (this.owner != null) {
				RowCollection rows = (RowCollection) this.owner.CursorLine();
				rows.Clear();

				foreach (RangeStyle range in value) {
					// Each range is replayed through SetElement with its origin (read through a
					// TokenPosition cast), width, scroll and offset.
					rows.SetElement(((TokenPosition) range).ViewportOrigin(), range.ViewportWidth(), range.ViewportScroll(), range.Offset());
				}
			}
		}

		public char[] OpenBrackets() {
			return this.owner == null ? this.openBrackets : this.owner.OpenBrackets();
		}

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
		
		public DrawOptions EditOptions() {
			return this.owner == null ? this.editOptions : this.owner.MaxLength();
		}

		public void EditOptions(DrawOptions value) {
			this.editOptions = value;

			if (this.owner != null) {
				this.owner.EditOptions2(value);
			}
		}
		
		public bool ReadOnly() {
			return this.owner == null ? this.readOnly : this.owner.ReadOnly;
		}

		public void ReadOnly(bool value) {
			this.readOnly = value;
			
			if (this.owner != null) {
				this.owner.ReadOnly = value;
			}
		}

		public bool OverwriteMode() {
			return this.owner == null ? this.overwriteMode : this.owner.OverwriteMode;
		}

		public void OverwriteMode(bool value) {
			this.overwriteMode = value;
			
			if (this.owner != null) {
				this.owner.OverwriteMode = value;
			}
		}

		public SearchOptions TabMode() {
			return this.owner == null ? this.tabMode : this.owner.TabMode;
		}

		public void TabMode(SearchOptions value) {
			this.tabMode = value;

			if (this.owner != null) {
				this.owner.TabMode = value;
			}
		}
		
		public ChangeFlags UndoPolicy() {
			return this.owner == null ? this.undoPolicy : this.owner.UndoPolicy();
		}

		public void UndoPolicy(ChangeFlags value) {
			this.undoPolicy = value;

			if (this.owner != null) {
				this.owner.SetEditFlags(value);
			}
		}
		
		public int UndoLimit() {
			return this.owner == null ? this.undoLimit : this.owner.UndoLimit;
		}

		public void UndoLimit(int value) {
			this.undoLimit = value;

			if (this.owner != null) {
				this.owner.UndoLimit = value;
			}
		}
		
		public bool WordWrap() {
			return this.owner == null ? this.wordWrap : this.owner.WordWrap;
		}

		public void WordWrap(bool value) {
			this.wordWrap = value;

			if (this.owner != null) {
				this.owner.WordWrap = value;
			}
		}
		
		public bool BracketMatch() {
			return this.owner == null ? this.bracketMatch : this.owner.BracketMatch;
		}

		public void BracketMatch(bool value) {
			this.bracketMatch = value;

			if (this.owner != null) {
				this.owner.BracketMatch = value;
			}
		}
		
		public VelneNo.Syntax.ComponentState SyntaxState() {
			// When no syntax component is attached, the stored state is returned even if an owner
			// is bound.
			return this.owner == null || this.owner.SelectLine() == null ? this.syntaxState : (VelneNo.Syntax.ComponentState) ((SyntaxComponent) this.owner.SelectLine()).CreateState;
		}
	
		public void SyntaxState(VelneNo.Syntax.ComponentState value) {
			this.syntaxState = value;

			// A null state is skipped, so the component keeps its current state.
			if (this.owner != null && this.owner.SelectLine() != null && value != null) {
				((SyntaxComponent) this.owner.SelectLine()).CreateState = value;
			}
		}
		
		public EditorOptions Options() {
			return this.owner == null ? this.options : (EditorOptions) ((TextBuffer2) this.owner.MarkSaved()).RowHeight();
		}

		public void Options(EditorOptions value) {
			this.options = value;

			// Options reach the buffer through its RestoreMemento; null is skipped.
			if (this.owner != null && value != null) {
				((TextBuffer2) this.owner.MarkSaved()).RestoreMemento(value);
			}
		}
	}
}
