namespace VelneNo.Editor {
	using VelneNo.Syntax;

	using System;
	using System.Drawing;
	using System.Runtime.CompilerServices;

	/// <summary> Аргументы использования внешней ссылки. </summary>
	internal class LinkClickEventArgs : EventArgs {
		/// <summary>
		/// The Link field holds the link text, and Handled marks the click as processed.
		/// </summary>
		public string Link;
		public string Text;
		public bool Handled;
	}

	/// <summary>
	/// Контейнер для хранения и передачи настроек внешних ссылок.
	/// </summary>
	internal class HyperTextSettings : IRecordView, IStatusBar {
		/// <summary>
		/// autoOpen starts true. The link color and font style start at their defaults.
		/// </summary>
		private bool autoOpen = true;
		private LinkClickedEventArgs clickArgs;
		private IEditorView view;
		private LinkClickedEventHandler pageChanged;
		private Color linkColor = EditorDefaults.LinkColor;
		private FontStyle linkFontStyle = EditorDefaults.UnderlineStyle;

		public HyperTextSettings() {
			// A single argument object is created once and reused for every click.
			this.clickArgs = new LinkClickedEventArgs("", false);
		}

		public HyperTextSettings(IEditorView view) : this() {
			this.view = view;
		}

		/// <summary>
		/// A character counts as part of a link when bit 4 of the high byte of its attribute is set
		/// (mask 0x1000). Columns outside the line return false. The view must be non-null, because
		/// IsEnabled dereferences it.
		/// </summary>
		protected internal bool TryGetLink(int column, int row, out string link, bool extract) {
			bool result = false;
			link = string.Empty;

			if (this.IsEnabled()) {
				IEditorSource line = this.view.Lines().LastIndexOfChar(row);

				if (line != null) {
					short[] array = line.b();
					result = column >= 0 && column < array.Length && (array[column] >> 8 & 16) != 0;

					if (result) {
						if (extract) {
							// The run is widened in both directions over adjacent link characters.
							// For example, if columns 3 to 7 are marked and column 5 is queried,
							// start is 3, end is 7, and the link is Substring(3, 5).
							int start = column;
							int end = column;

							while (start > 0 && (array[start - 1] >> 8 & 16) != 0) {
								start--;
							}

							while (end < array.Length - 1 && (array[end + 1] >> 8 & 16) != 0) {
								end++;
							}
							
							link = line.a().Substring(start, end - start + 1);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Screen coordinates are converted to column and row before the lookup.
		/// </summary>
		protected internal bool TryGetLinkAt(int x, int y, out string link, bool extract) {
			link = string.Empty;

			if (this.IsEnabled()) {
				Point p = this.view.ToViewCoords(x, y);
				return this.TryGetLink(p.X, p.Y, out link, extract);
			}

			return false;
		}

		public bool SetStatusText(string text) {
			return ((IStatusBar) this.view.Source()).SetStatusText(text);
		}

		/// <summary>
		/// Определяет, находится ли в указанной точке внешняя ссылка.
		/// </summary>
		public bool IsLinkAt(int x, int y) {
			string text;
			return this.TryGetLinkAt(x, y, out text, false);
		}

		/// <summary>
		/// Открывает внешнюю ссылку, если обработчик события её не обработал.
		/// </summary>
		/// <param name="link"></param>
		public void SetTitle(string link) {
			// The shared argument object is reset on every call so that a Handled flag from an
			// earlier click does not block this one.
			this.clickArgs.Link = link;
			this.clickArgs.Handled = false;

			if (this.pageChanged != null) {
				this.pageChanged(this, this.clickArgs);
			}

			if (!this.clickArgs.Handled) {
				Uri uri;

				// Only absolute URIs that are neither file paths nor UNC paths are passed to the
				// shell. Anything else is dropped without notice.
				if (!Uri.TryCreate(link, UriKind.Absolute, out uri) || uri.IsFile || uri.IsUnc) {
					return;
				}

				try {
					System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri);
					startInfo.UseShellExecute = true;
					// Any exception from starting the process is swallowed, so a failure to open
					// the link is not reported to the caller.
					System.Diagnostics.Process.Start(startInfo);
				}
				catch {
				}
			}
		}

		public void CopyFrom(IRecordView source) {
			this.SetStatusVisible(((IStatusBar) source).IsStatusVisible());
			this.set_TextColor(source.get_TextColor());
			this.set_FontStyle(source.get_FontStyle());
		}

		public virtual void ClearStatus() {
			this.SetStatusVisible(false);
		}

		public virtual void ResetAutoOpen() {
			this.set_IsOpen(true);
		}

		void IRecordView.Clear() {
			this.ResetAutoOpen();
		}

		public virtual void Open() {
			this.set_TextColor(EditorDefaults.LinkColor);
		}

		void IRecordView.Close() {
			this.Open();
		}

		public bool Clear() {
			return this.linkColor != EditorDefaults.LinkColor;
		}

		public virtual void Close() {
			this.set_FontStyle(EditorDefaults.UnderlineStyle);
		}

		void IRecordView.Open() {
			this.Close();
		}

		/// <summary>
		/// This returns whether the link font style differs from the default. It does not return
		/// the auto-open flag.
		/// </summary>
		public bool get_IsOpen() {
			return this.linkFontStyle != EditorDefaults.UnderlineStyle;
		}

		/// <summary>
		/// Возвращает значение, показывающее, что внешние ссылки включены или выключены.
		/// </summary>
		/// <returns> Значение true, если включены внешние ссылки, в противном случае – значение false. </returns>
		public bool IsEnabled() {
			// Whether links are enabled is held by the view's provider, not by this object.
			return ((IStatusBar) this.view.Source()).IsStatusVisible();
		}

		bool IStatusBar.IsStatusVisible() {
			return this.IsEnabled();
		}

		/// <summary>
		/// Устанавливает значение, указывающее, следует ли включить внешние ссылки.
		/// </summary>
		/// <param name="value"> Значение true, если внешние ссылки следует включить, в противном случае - значение false. </param>
		public void SetStatusVisible(bool value) {
			((IStatusBar) this.view.Source()).SetStatusVisible(value);
		}

		/// <summary>
		/// Возвращает значение, показывающее, что автоматическое открытие внешних ссылок включено или выключено.
		/// </summary>
		public bool AutoOpen() {
			return this.autoOpen;
		}

		bool IRecordView.get_IsOpen() {
			return this.AutoOpen();
		}

		/// <summary>
		/// Устанавливает значение, указывающее, следует ли включить автоматическое открытие внешних ссылок.
		/// </summary>
		public void set_IsOpen(bool value) {
			this.autoOpen = value;
		}

		/// <summary>
		/// Возвращает цвет ссылки.
		/// </summary>
		public Color get_TextColor() {
			return this.linkColor;
		}

		/// <summary>
		/// Задает цвет ссылки.
		/// </summary>
		public void set_TextColor(Color value) {
			// Repaints only on a real change and only while links are enabled.
			if (this.linkColor != value) {
				this.linkColor = value;

				if (this.IsEnabled()) {
					((VelneNo.Common.EditorPanel) this.view).Invalidate();
				}
			}
		}

		/// <summary>
		/// Возвращает стиль шрифта ссылки.
		/// </summary>
		public FontStyle get_FontStyle() {
			return this.linkFontStyle;
		}

		/// <summary>
		/// Задает стиль шрифта ссылки.
		/// </summary>
		public void set_FontStyle(FontStyle value) {
			if (this.linkFontStyle != value) {
				this.linkFontStyle = value;

				if (this.IsEnabled()) {
					((VelneNo.Common.EditorPanel) this.view).Invalidate();
				}
			}
		}

		/// <summary>
		/// Synchronized locks on this instance, so adding and removing handlers are serialized with
		/// each other.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddPageChanged(LinkClickedEventHandler handler) {
			this.pageChanged += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemovePageChanged(LinkClickedEventHandler handler) {
			this.pageChanged -= handler;
		}
		
		public void AddStatusListener(RowChangedHandler handler) {
			((IStatusBar) this.view.Source()).AddStatusListener(handler);
		}

		public void RemoveStatusListener(RowChangedHandler handler) {
			((IStatusBar) this.view.Source()).RemoveStatusListener(handler);
		}
		
		/// <summary>
		/// Создает объект с текущими настройками.
		/// </summary>
		public object CreateMemento() {
			FontStyleProxy memento = new FontStyleProxy(this);
			memento.Load();
			return memento;
		}

		/// <summary>
		/// Применяет сохранённые настройки к текущему объекту.
		/// </summary>
		public void RestoreMemento(object memento) {
			((FontStyleProxy) memento).Attach(this);
		}
	}
}
