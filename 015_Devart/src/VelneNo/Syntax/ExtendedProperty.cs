namespace VelneNo.Syntax
{
    /// <summary>
    /// Adds only the IExtendedProperty interface to the plain property.
    /// </summary>
    internal class ExtendedProperty : VelneNo.Syntax.SnippetProperty, VelneNo.Syntax.IExtendedProperty, VelneNo.Syntax.ITagSet
    {
        public ExtendedProperty()
        {
        }
    }
}
