/*
 * Takes a snapshot of a SelectionController's settings and restores them: bounds, selection type,
 * export binding and four colours, held as text through ColorCodec. Each getter reads the live
 * controller when one is bound and the field otherwise, and each setter stores the value and also
 * forwards it. Load copies the live values into the fields. Apply binds a target controller and
 * writes every field to it in a fixed order.
 */
namespace VelneNo.Editor {
	using VelneNo.Syntax;

	using System.Drawing;

	/// <summary>
	/// Контейнер для хранения и передачи настроек выделения.
	/// </summary>
	internal class SelectionMemento {
		private SelectionController owner;
		
		private Rectangle bounds;
		private SelectionType selectionMode;
		/// <summary>
		/// These defaults apply to a memento made without a controller; Load replaces all of them.
		/// </summary>
		private ExportOptions binding = EditorDefaults.CharacterKindFlagsValue;
		private string foreColor = EditorDefaults.SelectionTextColor.Name;
		private string backColor = EditorDefaults.SelectionColor.Name;
		private string borderColor = EditorDefaults.InactiveTextColor.Name;
		private string errorColor = EditorDefaults.InactiveCaptionColor.Name;

		public SelectionMemento() {
		}

		public SelectionMemento(SelectionController controller) : this() {
			this.owner = controller;
		}
		
		/// <summary>
		/// Загружает настройки из связанного объекта.
		/// </summary>
		public virtual void Load() {
			// Without a controller the defaults stay.
			if (this.owner == null) {
				return;
			}

			this.bounds = this.Bounds();
			this.selectionMode = this.SelectionMode();
			this.binding = this.Binding();
			this.foreColor = this.ForeColor();
			this.backColor = this.BackColor();
			this.borderColor = this.BorderColor();
			this.errorColor = this.ErrorColor();
		}

		/// <summary>
		/// Сохраняет настройки в посланном объекте.
		/// </summary>
		/// <param name="controller"> Принимаемый настройки объект. </param>
		public virtual void Apply(SelectionController controller) {
			// Binding first makes each setter below forward to the target as well as store the
			// value.
			this.owner = controller;

			this.Bounds(this.bounds);
			this.SelectionMode(this.selectionMode);
			this.Binding(this.binding);
			this.ForeColor(this.foreColor);
			this.BackColor(this.backColor);
			this.BorderColor(this.borderColor);
			this.ErrorColor(this.errorColor);
		}
		
		public Rectangle Bounds() {
			return this.owner == null ? this.bounds : this.owner.CommandBounds();
		}

		public void Bounds(Rectangle value) {
			this.bounds = value;

			if (this.owner != null) {
				// Bounds are applied through the controller's Selection method.
				this.owner.Selection(value);
			}
		}

		/// <summary>
		/// Возвращает или устанавливает тип выделения текста.
		/// </summary>
		public SelectionType SelectionMode() {
			return this.owner == null ? this.selectionMode : this.owner.CommandSelectionType();
		}

		/// <summary>
		/// Возвращает или устанавливает тип выделения текста.
		/// </summary>
		public void SelectionMode(SelectionType value) {
			this.selectionMode = value;

			if (this.owner != null) {
				this.owner.SetCommandSelectionType(value);
			}
		}
		
		public ExportOptions Binding() {
			return this.owner == null ? this.binding : this.owner.CommandBinding();
		}

		public void Binding(ExportOptions value) {
			this.binding = value;

			if (this.owner != null) {
				this.owner.SetCommandBinding(value);
			}
		}
		
		public string ForeColor() {
			return this.owner == null ? this.foreColor : ColorCodec.ToText(this.owner.CommandForeColor());
		}

		public void ForeColor(string value) {
			this.foreColor = value;

			if (this.owner != null) {
				// The stored text is turned back into a Color with ColorCodec.FromText before it
				// reaches the controller.
				this.owner.SetCommandForeColor(ColorCodec.FromText(value));
			}
		}

		public string BackColor() {
			return this.owner == null ? this.backColor : ColorCodec.ToText(this.owner.CommandBackColor());
		}

		public void BackColor(string value) {
			this.backColor = value;

			if (this.owner != null) {
				this.owner.SetCommandBackColor(ColorCodec.FromText(value));
			}
		}

		public string BorderColor() {
			return this.owner == null ? this.borderColor : ColorCodec.ToText(this.owner.CommandBorderColor());
		}

		public void BorderColor(string value) {
			this.borderColor = value;

			if (this.owner != null) {
				this.owner.SetCommandBorderColor(ColorCodec.FromText(value));
			}
		}

		public string ErrorColor() {
			return this.owner == null ? this.errorColor : ColorCodec.ToText(this.owner.CommandErrorColor());
		}

		public void ErrorColor(string value) {
			this.errorColor = value;

			if (this.owner != null) {
				// The error colour is written through SetCommandHighlightColor, while the getter
				// reads CommandErrorColor.
				this.owner.SetCommandHighlightColor(ColorCodec.FromText(value));
			}
		}
	}
}
