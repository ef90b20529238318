namespace VelneNo.Syntax
{
    /// <summary>
    /// Adds only the a2 interface to the plain property.
    /// </summary>
    internal class ExtendedProperty : VelneNo.Syntax.SnippetProperty, VelneNo.Syntax.a2, VelneNo.Syntax.ITagSet
    {
        public ExtendedProperty()
        {
        }
    }
}
