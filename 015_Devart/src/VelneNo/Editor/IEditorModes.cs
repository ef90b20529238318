namespace VelneNo.Editor
{
    /// <summary>
    /// Edit modes of a document: read-only, overwrite, single line, length limit, tabs.
    /// </summary>
    internal interface IEditorModes
    {
        void ClearMaxLength();

        void ClearOverwrite();

        void ClearReadOnly();

        void ClearSingleLine();

        void MaxLength(int value);

        int MaxLength2();

        void ResetTabMode();

        bool Modified { get; set; }

        bool OverwriteMode { get; set; }

        bool ReadOnly { get; set; }

        bool SingleLine { get; set; }

        SearchOptions TabMode { get; }
    }
}
