/*
 * Holds one token's text, kind, symbol flags, offsets and line and column. Reset sets the numbers
 * to -1, the text to empty and IsActive to false, unlike a default struct, whose numbers are 0 and
 * text null.
 */
namespace VelneNo.Editor
{
    internal struct TokenState
    {
        public string Text;

        public bool IsActive;

        public short Kind;

        public LayoutFlags Symbol;

        public int StartOffset;

        public int EndOffset;

        public int ColumnNumber;

        public int LineNumber;

        public void Reset()
        {
            this.Text = string.Empty;
            this.IsActive = false;
            this.Kind = -1;
            this.Symbol = LayoutFlags.None;
            this.StartOffset = -1;
            this.EndOffset = -1;
            this.LineNumber = -1;
            this.ColumnNumber = -1;
        }
    }
}
