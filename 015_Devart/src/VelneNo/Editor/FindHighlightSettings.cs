/*
 * Holds the find highlight colour locally and forwards status visibility, status text and listener
 * registration to the attached view's source, cast to IFindable. Without a view, these calls do
 * nothing or report not visible, and SetStatusText reports true.
 */
namespace VelneNo.Editor {
	using System.Drawing;

	internal class FindHighlightSettings : IFindHost, IFindable {
		private IEditorView view;

		private Color highlightColor = EditorDefaults.WarningColor;

		public FindHighlightSettings(IEditorView view) {
			this.view = view;
		}

		public bool SetStatusText(string text) {
			// Without a view this returns true and does nothing else.
			return this.view == null || ((IFindable) this.view.Source()).SetStatusText(text);
		}

		public void CopyFindHost(IFindHost source) {
			this.SetStatusVisible(((IFindable) source).IsStatusVisible());
			this.SetFindHighlight(source.FindHighlight());
		}

		public virtual void ClearStatus() {
			this.SetFindHighlight(EditorDefaults.WarningColor);
		}

		void IFindHost.ResetFindHost() {
			this.ClearStatus();
		}

		public virtual void ResetEnabled() {
			this.SetStatusVisible(false);
		}

		void IFindable.ClearStatus() {
			this.ResetEnabled();
		}
		
		/// <summary>
		/// Определяет, отличается ли цвет от стандартного.
		/// </summary>
		public bool ResetFindHost() {
			// True when the highlight colour differs from EditorDefaults.WarningColor, the value
			// that ClearStatus restores.
			return this.highlightColor != EditorDefaults.WarningColor;
		}

		public bool IsFindEnabled() {
			return this.view != null && ((IFindable) this.view.Source()).IsStatusVisible();
		}

		bool IFindable.IsStatusVisible() {
			return this.IsFindEnabled();
		}

		public void SetStatusVisible(bool value) {
			if (this.view != null) {
				((IFindable) this.view.Source()).SetStatusVisible(value);
			}
		}

		public void AddFindListener(NodeChangedHandler handler) {
			if (this.view != null) {
				((IFindable) this.view.Source()).AddFindListener(handler);
			}
		}

		public void RemoveFindListener(NodeChangedHandler handler) {
			if (this.view != null) {
				((IFindable) this.view.Source()).RemoveFindListener(handler);
			}
		}

		public Color FindHighlight() {
			return this.highlightColor;
		}

		public void SetFindHighlight(Color value) {
			if (this.highlightColor != value) {
				this.highlightColor = value;

				// IsFindEnabled can be true only when a view exists, so the repaint happens
				// whenever a view is attached, whether or not find is visible.
				if (this.IsFindEnabled() || this.view != null) {
					((VelneNo.Common.EditorPanel) this.view).Invalidate();
				}
			}
		}

		public object CreateMemento() {
			return new ConnectionSettings(this);
		}

		public void RestoreMemento(object memento) {
			((ConnectionSettings) memento).a(this);
		}
	}
}
