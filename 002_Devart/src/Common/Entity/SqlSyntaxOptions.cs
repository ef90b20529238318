/*
 * Holds SQL formatting choices: four boolean switches plus the operator and separator strings that
 * are placed between operands. The operator strings have only private setters and are rewritten as
 * a group whenever SetSpaceOperators runs, so they always match the current spacing flag; callers
 * read them through the internal getters. The constructor calls EnableAll, so a new instance
 * quotes identifiers, spaces operators, upper-cases keywords and omits schema until DisableAll or
 * individual setters change that.
 */
#region Using directives
#endregion

namespace Devart.Common.Entity
{
  internal class SqlSyntaxOptions
  {
    #region Fields Declaration
    private bool spaceOperators;
    private bool quoteIdentifiers;
    private bool keywordsUpperCase;
    private bool omitSchema;

    private string separator;
    private string equal;
    private string notEqual;
    private string greater;
    private string greaterOrEqual;
    private string less;
    private string lessOrEqual;
    private string plus;
    private string minus;
    private string multiply;
    private string divide;
    private string concat;
    private string assign;

    #endregion

    #region Constructors

    public SqlSyntaxOptions()
    {
      EnableAll();
    }

    #endregion

    public bool GetQuoteIdentifiers()
    {
      return quoteIdentifiers;
    }

    public void SetQuoteIdentifiers(bool value)
    {
      quoteIdentifiers = value;
    }

    public bool GetSpaceOperators()
    {
      return spaceOperators;
    }

    /// <summary>
    /// Rebuilds all thirteen strings from the flag. With true, each operator gets a space on both
    /// sides and the separator a trailing space: equal becomes " = " and separator ", ". With false
    /// they collapse to "=" and ",". This is the only place those strings are assigned.
    /// </summary>
    public void SetSpaceOperators(bool value)
    {
      spaceOperators = value;
      SetSeparator(spaceOperators ? ", " : ",");
      SetEqual(spaceOperators ? " = " : "=");
      SetNotEqual(spaceOperators ? " <> " : "<>");
      SetGreater(spaceOperators ? " > " : ">");
      SetGreaterOrEqual(spaceOperators ? " >= " : ">=");
      SetLess(spaceOperators ? " < " : "<");
      SetLessOrEqual(spaceOperators ? " <= " : "<=");
      SetPlus(spaceOperators ? " + " : "+");
      SetMinus(spaceOperators ? " - " : "-");
      SetMultiply(spaceOperators ? " * " : "*");
      SetDivide(spaceOperators ? " / " : "/");
      SetConcat(spaceOperators ? " || " : "||");
      SetAssign(spaceOperators ? " := " : ":=");
    }

    public bool GetKeywordsUpperCase()
    {
      return keywordsUpperCase;
    }

    public void SetKeywordsUpperCase(bool value)
    {
      keywordsUpperCase = value;
    }

    public bool GetOmitSchema()
    {
      return omitSchema;
    }

    public void SetOmitSchema(bool value)
    {
      omitSchema = value;
    }

    /// <summary>
    /// True only when identifier quoting and upper-case keywords are both on. For example, after
    /// SetKeywordsUpperCase(false) it is false even though quoting is still enabled.
    /// </summary>
    internal bool IsQuotingEnabled
    {
      get { return GetQuoteIdentifiers() && GetKeywordsUpperCase(); }
    }

    internal string GetSeparator()
    {
      return separator;
    }

    private void SetSeparator(string value)
    {
      separator = value;
    }

    internal string GetEqual()
    {
      return equal;
    }

    private void SetEqual(string value)
    {
      equal = value;
    }

    internal string GetNotEqual()
    {
      return notEqual;
    }

    private void SetNotEqual(string value)
    {
      notEqual = value;
    }

    internal string GetGreater()
    {
      return greater;
    }

    private void SetGreater(string value)
    {
      greater = value;
    }

    internal string GetGreaterOrEqual()
    {
      return greaterOrEqual;
    }

    private void SetGreaterOrEqual(string value)
    {
      greaterOrEqual = value;
    }

    internal string GetLess()
    {
      return less;
    }

    private void SetLess(string value)
    {
      less = value;
    }

    internal string GetLessOrEqual()
    {
      return lessOrEqual;
    }

    private void SetLessOrEqual(string value)
    {
      lessOrEqual = value;
    }

    internal string GetPlus()
    {
      return plus;
    }

    private void SetPlus(string value)
    {
      plus = value;
    }

    internal string GetMinus()
    {
      return minus;
    }

    private void SetMinus(string value)
    {
      minus = value;
    }

    internal string GetMultiply()
    {
      return multiply;
    }

    private void SetMultiply(string value)
    {
      multiply = value;
    }

    internal string GetDivide()
    {
      return divide;
    }

    private void SetDivide(string value)
    {
      divide = value;
    }

    internal string GetConcat()
    {
      return concat;
    }

    private void SetConcat(string value)
    {
      concat = value;
    }

    internal string GetAssign()
    {
      return assign;
    }

    private void SetAssign(string value)
    {
      assign = value;
    }

    public void EnableAll()
    {
      this.SetAll(true);
    }

    public void DisableAll()
    {
      this.SetAll(false);
    }

    /// <summary>
    /// Applies one value to all four switches. Because SetSpaceOperators runs here, EnableAll and
    /// DisableAll also refresh every operator string to match the new spacing flag.
    /// </summary>
    private void SetAll(bool value)
    {
      SetQuoteIdentifiers(value);
      SetSpaceOperators(value);
      SetKeywordsUpperCase(value);
      SetOmitSchema(value);
    }
  }
}
