namespace VelneNo.Editor
{
    /// <summary>
    /// Kind of selection: none, a stream of text, or a rectangular block.
    /// </summary>
    internal enum SelectionType
    {
        None,
        Stream,
        Block
    }
}
