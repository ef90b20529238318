/*
 * DbActionNode subclass produced by OracleActionFactory.CreateActionNode. It carries five query
 * flags in plain fields, each with a getter and setter, and all of them start false.
 */
namespace Devart.Data.Oracle.Entity
{
  using System.Data.Common;
  using Devart.Common.Entity;

  internal class OracleQueryOptionStore : DbActionNode
  {
    private bool noEscapeLike;
    private bool caseInsensitiveLike;
    private bool caseInsensitiveComparison;
    private bool useCSharpNullComparisonBehavior;
    private bool orderByNullsFirst;

    public OracleQueryOptionStore() 
    {
    }

    /// <summary>
    /// The new modifier hides the inherited static CreateInstance; this instance method returns the
    /// noEscapeLike flag set by SetNoEscapeLike.
    /// </summary>
    public new bool CreateInstance() { return noEscapeLike; }
    public void SetNoEscapeLike(bool value) { noEscapeLike = value; }
    public bool GetCaseInsensitiveLike() { return caseInsensitiveLike; }
    public void SetCaseInsensitiveLike(bool value) { caseInsensitiveLike = value; }
    public bool GetUseCSharpNullComparison() { return useCSharpNullComparisonBehavior; }
    public void SetUseCSharpNullComparison(bool value) { useCSharpNullComparisonBehavior = value; }
    public bool GetCaseInsensitiveComparison() { return caseInsensitiveComparison; }
    public void SetCaseInsensitiveComparison(bool value) { caseInsensitiveComparison = value; }
    public bool GetNullsOrderSetting() { return orderByNullsFirst; }
    public void SetNullsOrderSetting(bool value) { orderByNullsFirst = value; }
  }
}
