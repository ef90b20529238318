namespace VelneNo.Editor
{
    /// <summary>
    /// List of ISeries entries.
    /// </summary>
    internal interface ISeriesList
    {
        ISeries a(int index);
    }
}
