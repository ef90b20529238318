namespace DiffMatchPatch
{
  /// <summary>
  /// Defines the set of values that are used to determine how a
  /// <see cref="T:DiffMatchPatch.Diff"/> was created.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A <see cref="T:DiffMatchPatch.Diff"/> represents a measure of similarity between
  /// two strings. When similarities and differences are measured, the "distance"
  /// between the two strings is computed. The <c>Operation</c> enumeration defines
  /// the set of values that specify a distance between two strings.
  /// </para>
  /// </remarks>
  public enum Operation
  {
    /// <summary>
    /// Represents a <i>deletion</i> (distance operation).
    /// </summary>
    DELETE,
    /// <summary>
    /// Represents an <i>insertion</i> (distance operation).
    /// </summary>
    INSERT,
    /// <summary>
    /// Represents an item <i>unchanged</i> (distance operation).
    /// </summary>
    EQUAL
  }
}
