namespace VelneNo.Editor
{
	/// <summary>
	/// One line of the document (EditorBuffer): its text, a() and SetText, and its per-character
	/// attribute cells, b() and a(short[]).
	/// </summary>
	internal interface IEditorSource
	{
		string a();

		void a(short[] value);

		short[] b();

		void SetText(string value);

		string GetText();

		void SetText2(string value);

		FileFlags GetStyle();

		void SetStyle(FileFlags value);
		short[] GetCells();
		void SetCells(short[] value);
		void SetAttributeRange(int start, int count, LayoutFlags flags, bool set);
		int GetCaretLine();
		void SetCaretLine(int value);
		int GetCaretColumn();
		void SetCaretColumn(int value);
	}
}
