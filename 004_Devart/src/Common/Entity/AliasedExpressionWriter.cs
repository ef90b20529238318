/*
 * Renders an expression followed by an optional " AS alias" clause into an IndentingWriter. The
 * alias may be a plain string or another SqlFragment. The expression, and any fragment alias, are
 * first rendered to text through one reused private buffer, so the two texts can be compared
 * before the clause is written. The clause is left out when the expression already reads as the
 * alias.
 */
#nullable disable
using System;
using System.Text;

namespace Devart.Common.Entity
{
  internal class AliasedExpressionWriter : SqlFragment
  {
    private StringBuilder builder;
    private IndentingWriter writer;
    private SqlFragment expression;
    private object alias;

    public AliasedExpressionWriter()
    {
    }

    public SqlFragment GetExpression() => this.expression;

    public void SetExpression(SqlFragment value) => this.expression = value;

    public object GetAlias() => this.alias;

    public void SetAlias(object value) => this.alias = value;

    public void WriteTo(IndentingWriter output, SqlGenerator generator)
    {
      string expressionText = this.GetExpressionText(generator);
      output.Write(expressionText);
      if (this.GetAlias() == null)
        return;
      string aliasText = this.GetAliasText(generator);
      if (string.IsNullOrEmpty(aliasText))
        return;
      // An expression equal to the alias, or with exactly one qualifier before it, gets no clause.
      // For "t.Name" with alias "Name", dotIndex is 6 - 4 - 1 = 1, which holds a dot, and no dot
      // precedes it, so nothing is added. "s.t.Name" finds a second dot and writes " AS Name".
      // "FullName" has 'l' at that index, so it also gets the clause.
      if (expressionText.EndsWith(aliasText))
      {
        if (expressionText.Length > aliasText.Length)
        {
          int dotIndex = expressionText.Length - aliasText.Length - 1;
          if (expressionText[dotIndex] == '.')
          {
            bool singleQualifier = true;
            int index = dotIndex - 1;
            while (index >= 0)
            {
              if (expressionText[index--] == '.')
              {
                singleQualifier = false;
                break;
              }
            }
            if (singleQualifier)
              return;
          }
        }
        else
          return;
      }
      output.Write(" AS ");
      output.Write(aliasText);
    }

    private string GetExpressionText(SqlGenerator generator)
    {
      if (this.GetExpression() == null)
        throw new ArgumentNullException("Expression");
      return this.Render(this.GetExpression(), generator);
    }

    private string GetAliasText(SqlGenerator generator)
    {
      if (this.GetAlias() == null)
        throw new ArgumentNullException("Alias");
      if (this.GetAlias() is string)
        return (string) this.GetAlias();
      if (this.GetAlias() is SqlFragment)
        return this.Render((SqlFragment) this.GetAlias(), generator);
      // Any alias that is neither a string nor a SqlFragment throws, naming its full type name.
      throw new InvalidOperationException(string.Format("Unexpected alias type '{0}'.", this.GetAlias().GetType().FullName));
    }

    private string Render(SqlFragment fragment, SqlGenerator generator)
    {
      IndentingWriter fragmentWriter = this.GetWriter();
      fragment.WriteTo(fragmentWriter, generator);
      return fragmentWriter.ToString();
    }

    /// <summary>
    /// The 64-character buffer is created on first use and cleared on each later call, so a result
    /// from Render must be read before Render runs again. WriteTo keeps expressionText as a string
    /// while the alias is rendered.
    /// </summary>
    private IndentingWriter GetWriter()
    {
      if (this.writer == null)
      {
        this.builder = new StringBuilder(64);
        this.writer = new IndentingWriter(this.builder);
      }
      else
        this.builder.Clear();
      return this.writer;
    }
  }
}
