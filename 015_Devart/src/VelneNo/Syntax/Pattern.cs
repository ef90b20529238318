/*
 * Describes a syntax scheme and its patterns for highlighting. SyntaxScheme holds a list of token
 * rules (SyntaxStyle), a list of line rules (PatternFilter) and a set of delimiter strings, and
 * exposes them through ISyntaxOptions. Its setters copy incoming rules into lists it owns and
 * point each rule back at the scheme. SyntaxPattern refers to rules by index and resolves them
 * against its scheme when an index is set or when Attach supplies a scheme, so a pattern without a
 * scheme holds only the numbers. It also keeps text alternatives joined into one alternation and
 * nested ReswordSet word sets.
 */
using System;
using System.Collections;
using System.Text;

namespace VelneNo.Syntax
{
  public class SyntaxScheme: ISyntaxOptions
  {
    /// <summary>
    /// Created once and never replaced, which the GroupList cast in LineRuleArray relies on.
    /// </summary>
    private ITokenList lineRules;
    /// <summary>
    /// Created once and never replaced, which the TokenList cast in TokenRuleArray relies on.
    /// </summary>
    private ISyntaxNodeList tokenRules;
    private string prefix = string.Empty;
    private string suffix = string.Empty;
    private string separator = string.Empty;
    private string terminator = string.Empty;
    /// <summary>
    /// Escape starts at the lexer default rather than empty, and Reset restores that default.
    /// </summary>
    private string escape = LexerConstants.DefaultEscape;
    private string quote = string.Empty;
    private string quote2 = string.Empty;

    // Routines
    public SyntaxScheme()
    {
      lineRules = new GroupList(this);
      tokenRules = new TokenList(this);
    }

    public void Reset()
    {
      tokenRules.Clear();
      lineRules.Clear();

      prefix = string.Empty;
      suffix = string.Empty;
      separator = string.Empty;
      terminator = string.Empty;
      escape = LexerConstants.DefaultEscape;
      quote = string.Empty;
      quote2 = string.Empty;
    }
    
    void ISyntaxOptions.Reset()
    {
      Reset();
    }

    private void UpdateTokenRuleOwners()
    {
      // Every token rule must be a SyntaxStyle, or this loop throws InvalidCastException.
      foreach (SyntaxStyle style in tokenRules)
        style.Owner = this;
    }

    private void UpdateLineRuleOwners()
    {
      foreach (PatternFilter rule in lineRules)
        rule.AttachOwner(this);
    }

    /// <summary>
    /// Only line rules are re-attached here; token rule owners are set whenever the token rules are
    /// assigned.
    /// </summary>
    protected internal void NotifyAssigned()
    {
      UpdateLineRuleOwners();
    }

    internal IHighlightRule GetLineRule(int index)
    {
      // Out-of-range indexes give null rather than throwing, which SyntaxPattern relies on when
      // resolving stored indexes.
      if (index < 0 || index >= lineRules.Count)
        return null;
      return (PatternFilter)lineRules[index];
    }

    public IStyle GetTokenRule(int index)
    {
      if (index < 0 || index >= tokenRules.Count)
        return null;
      return (SyntaxStyle)tokenRules[index];
    }

    public bool IsBlockEnabled(int aIndex)
    {
      // True only for an existing token rule whose IsBlock is set; ISyntaxOptions.IsCommentStyle
      // forwards here.
      return aIndex >= 0 && aIndex < tokenRules.Count && GetTokenRule(aIndex).IsBlock;
    }

    bool ISyntaxOptions.IsCommentStyle(int aIndex)
    {
      return IsBlockEnabled(aIndex);
    }

    public bool IsEmpty()
    {
      // Empty means no rules and every delimiter string empty; the escape string is not part of
      // the check.
      return (tokenRules.Count == 0) && (lineRules.Count == 0) && (prefix == string.Empty) && (suffix == string.Empty) && (separator == string.Empty) && (terminator == string.Empty) && (quote2 == string.Empty) && (quote == string.Empty);
    }

    bool ISyntaxOptions.IsEnabled()
    {
      return IsEmpty();
    }


    // Properties
    public string Prefix
    {
      get { return prefix; }
      set { prefix = value; }
    }

    string ISyntaxOptions.Prefix
    {
      get { return Prefix; }
    }

    public string Suffix
    {
      get { return suffix; }
      set { suffix = value; }
    }

    string ISyntaxOptions.Suffix
    {
      get { return Suffix; }
    }

    public string Separator
    {
      get { return separator; }
      set { separator = value; }
    }

    string ISyntaxOptions.Separator
    {
      get { return Separator; }
    }

    public string Terminator
    {
      get { return terminator; }
      set { terminator = value; }
    }

    string ISyntaxOptions.Terminator
    {
      get { return Terminator; }
    }

    public string Quote
    {
      get { return quote; }
      set { quote = value; }
    }

    string ISyntaxOptions.Quote
    {
      get { return Quote; }
    }

    public string Quote2
    {
      get { return quote2; }
      set { quote2 = value; }
    }

    /// <summary>
    /// Quote2 is exposed to ISyntaxOptions as the block comment start.
    /// </summary>
    string ISyntaxOptions.BlockCommentStart
    {
      get { return Quote2; }
    }

    public string Escape
    {
      get { return escape; }
      set { escape = value; }
    }

    string ISyntaxOptions.Escape
    {
      get
      {
        return this.Escape;
      }
    }

    ISyntaxNodeList ISyntaxOptions.Styles
    {
      get { return tokenRules; }
    }

    ITokenList ISyntaxOptions.Filters()
    {
      return lineRules;
    }

    internal ISyntaxNodeList TokenRules
    {
      get { return tokenRules; }
      set
      {
        // Items are copied into the existing list rather than replacing it, so anything holding
        // tokenRules keeps seeing the current rules.
        tokenRules.Clear();
        foreach (IStyle style in value)
          tokenRules.Add(style);

        UpdateTokenRuleOwners();
      }
    }

    internal ITokenList LineRules
    {
      get
      {
        return lineRules;
      }
      set
      {
        lineRules.Clear();
        foreach (IHighlightRule rule in value)
          lineRules.Add(rule);

        UpdateLineRuleOwners();
      }
    }

    public SyntaxStyle[] TokenRuleArray
    {
      get
      {
        // Returns a fresh array each time; editing it changes nothing until it is assigned back
        // through the setter.
        SyntaxStyle[] result = new SyntaxStyle[tokenRules.Count];
        ((TokenList)tokenRules).CopyTo(result);
        return result;
      }
      set
      {
        tokenRules.Clear();
        foreach (IStyle style in value)
          tokenRules.Add(style);

        UpdateTokenRuleOwners();
      }
    }

    public PatternFilter[] LineRuleArray
    {
      get
      {
        PatternFilter[] result = new PatternFilter[lineRules.Count];
        ((GroupList)lineRules).CopyTo(result);
        return result;
      }
      set
      {
        lineRules.Clear();
        foreach (IHighlightRule rule in value)
          lineRules.Add(rule);

        UpdateLineRuleOwners();
      }
    }
  }


  public class SyntaxPattern: IStyleProvider
  {
    private string name = string.Empty;
    private string openPattern;
    private string closePattern;
    private IStyle tokenRule;
    private IHighlightRule lineRule;
    /// <summary>
    /// Alternative text patterns, joined by CombinedPattern.
    /// </summary>
    private ArrayList alternatives;
    /// <summary>
    /// Nested word sets; Attach and Enabled treat every entry as a ReswordSet.
    /// </summary>
    private IUnitList subPatterns;
    private ISyntaxOptions document;
    private IWordList owner;
    /// <summary>
    /// Pushed to every sub-pattern as its case sensitivity whenever it changes.
    /// </summary>
    private bool enabled;
    /// <summary>
    /// Stored rule indexes, -1 for none, kept so the rules can be resolved once a scheme is known.
    /// </summary>
    private int tokenIndex = -1;
    private int lineIndex = -1;

    // Routines
    public SyntaxPattern()
    {
      alternatives = new ArrayList();
      subPatterns = new NodeList();
    }

    internal SyntaxPattern(ISyntaxOptions document, IWordList owner): this()
    {
      this.document = document;
      this.owner = owner;
    }

    internal void Attach(ISyntaxOptions document, IWordList owner, bool value)
    {
      this.document = document;
      this.owner = owner;
      // Re-running the setters resolves the stored indexes against the new scheme. Sub-patterns
      // are attached with this pattern's list as their owner.
      TokenIndex = tokenIndex;
      LineIndex = lineIndex;
      foreach (ReswordSet set in subPatterns)
        set.Attach(document, subPatterns, value);
    }

    public int IndexOfSubPattern(string text)
    {
      for (int i = 0; i < subPatterns.Count; i++)
      {
        // Returns the first sub-pattern that contains the word, or -1 if none does.
        if (subPatterns.Indexer(i).ContainsWord(text))
          return i;
      }
      return -1;
    }

    public int AddAlternative(string text)
    {
      // Returns the new alternative's position in the list.
      return alternatives.Add(text);
    }

    // The name the scheme gives the pattern; lookups by name compare it case-sensitively.
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public bool HasSubPatterns()
    {
      return subPatterns.Count > 0;
    }


    // Properties
    public string OpenPattern
    {
      get { return openPattern; }
      set { openPattern = value; }
    }

    string IStyleProvider.OpenPattern
    {
      get { return OpenPattern; }
    }

    public string ClosePattern
    {
      get { return closePattern; }
      set { closePattern = value; }
    }

    string IStyleProvider.ClosePattern
    {
      get { return ClosePattern; }
    }

    public bool Enabled
    {
      get { return enabled; }
      set
      {
        // Only an actual change is pushed down to the sub-patterns.
        if (enabled != value)
        {
          enabled = value;
          foreach (ReswordSet set in subPatterns)
            set.SetCaseSensitive(value);
        }
      }
    }

    internal IStyle TokenRule
    {
      get { return tokenRule; }
      set { tokenRule = value; }
    }

    IStyle IStyleProvider.TokenRule
    {
      get { return TokenRule; }
    }

    internal IHighlightRule LineRule
    {
      get { return lineRule; }
      set { lineRule = value; }
    }

    IHighlightRule IStyleProvider.LineRule
    {
      get { return LineRule; }
    }

    /// <summary>
    /// The getter prefers the resolved rule's own Index, so it follows the rule if the scheme
    /// renumbers it; the stored number is used only while no rule is resolved.
    /// </summary>
    public int TokenIndex
    {
      get
      {
        if (tokenRule == null)
          return tokenIndex;
        return tokenRule.Index;
      }
      set
      {
        tokenIndex = value;
        // Resolution needs a scheme and a non-negative index, and the scheme must be a
        // SyntaxScheme or the cast throws. GetTokenRule returns null for indexes past the end,
        // leaving the getter to fall back to the stored number.
        if (document != null && value >= 0)
          tokenRule = ((SyntaxScheme)document).GetTokenRule(value);
      }
    }

    public int LineIndex
    {
      get
      {
        if (lineRule == null)
          return lineIndex;
        // Once a line rule is resolved, its GetItems result is reported instead of the stored
        // number.
        return lineRule.GetItems();
      }
      set
      {
        lineIndex = value;
        if (document != null && value >= 0)
          lineRule = ((SyntaxScheme)document).GetLineRule(value);
      }
    }

    internal IUnitList SubPatterns
    {
      get { return subPatterns; }
      set
      {
        subPatterns.Clear();
        // Copies the given sets into the existing list.
        foreach (IStyleSet set in value)
          subPatterns.Add(set);
      }
    }

    IUnitList IStyleProvider.SubPatterns
    {
      get { return SubPatterns; }
    }

    public ReswordSet[] SubPatternArray
    {
      get
      {
        // The NodeList cast holds because subPatterns is created as a NodeList and never replaced.
        ReswordSet[] result = new ReswordSet[subPatterns.Count];
        ((NodeList)subPatterns).CopyTo(result);
        return result;
      }
      set
      {
        subPatterns.Clear();
        foreach (IStyleSet set in value)
          subPatterns.Add(set);
      }
    }

    public string[] AlternativeArray
    {
      get
      {
        string[] result = new string[alternatives.Count];
        alternatives.CopyTo(result);
        return result;
      }
      set
      {
        // Replaces all alternatives with the given strings, in order.
        alternatives.Clear();
        foreach (string s in value)
          alternatives.Add(s);
      }
    }

    string[] IStyleProvider.AlternativeArray
    {
      get { return AlternativeArray; }
    }

    public string CombinedPattern
    {
      get
      {
        // For example, no alternatives give an empty string, one alternative "a+" is returned as
        // is, and "if" and "else" become "(if)|(else)", each wrapped in parentheses with the
        // trailing bar dropped.
        switch (alternatives.Count)
        {
          case 0:
            return string.Empty;
          case 1:
            return (string)alternatives[0];
          default:
            StringBuilder builder = new StringBuilder();
            foreach (string s in alternatives)
              builder.Append(string.Format("({0})", s) + "|");
            if (builder.Length > 0)
              builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }
      }
    }

    string IStyleProvider.CombinedPattern
    {
      get { return CombinedPattern; }
    }

    public int ParentIndex
    {
      get
      {
        if (owner == null)
          return -1;
        // Position of this pattern in its owner list, or -1 when it has no owner.
        return owner.IndexOf(this);
      }
    }

    int IStyleProvider.ParentIndex
    {
      get { return ParentIndex; }
    }

    internal ISyntaxOptions Document
    {
      get { return document; }
      set { document = value; }
    }
  }
}
