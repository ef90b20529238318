/*
 * Renders a select-list item as SQL text with an optional alias. AliasedExpression renders its
 * expression and alias through a private reusable text writer. It then writes the expression
 * followed by " AS " and the alias, unless the alias would only repeat the name the expression
 * already ends in. BinaryFunctionExpression just holds two table aliases.
 */
using System;
using System.Text;

namespace Devart.Common.Entity
{
  internal class AliasedExpression : ISqlNode
  {
    private ISqlNode expression;
    private object alias;

    public ISqlNode GetExpression()
    {
      return expression;
    }

    public void SetExpression(ISqlNode value)
    {
      expression = value;
    }

    public object GetAlias()
    {
      return alias;
    }

    public void SetAlias(object value)
    {
      alias = value;
    }
  
    public void WriteTo(IndentedSqlWriter invariantWriter, IMetadataContext context)
    {
      string expressionString = WriteExpression(context);

      invariantWriter.Write(expressionString);
      // A null alias, or one that renders as empty text, leaves the expression on its own.
      if (GetAlias() == null)
        return;

      string aliasString = WriteAlias(context);
      if (string.IsNullOrEmpty(aliasString))
        return;

      // The AS clause is dropped when the expression is the alias itself, or a single qualifier
      // plus a dot plus the alias. For alias NAME, "NAME" and "t.NAME" stay bare. "s.t.NAME" has a
      // second dot in its prefix and "XNAME" has no dot, so both get " AS NAME".
      if (expressionString.EndsWith(aliasString))
      {
        if (expressionString.Length > aliasString.Length)
        {
          int dotIndex = expressionString.Length - aliasString.Length - 1;
          if (expressionString[dotIndex] == '.')
          {
            bool alreadyHasUnquotedPrefix = true;
            int index = dotIndex - 1;
            while (index >= 0)
            {
              if (expressionString[index--] == '.')
              {
                alreadyHasUnquotedPrefix = false;
                break;
              }
            }

            if (alreadyHasUnquotedPrefix)
              return;
          }
        }
        else
          return;
      }

      invariantWriter.Write(" AS ");
      invariantWriter.Write(aliasString);
    }

    private string WriteExpression(IMetadataContext context)
    {
      if (GetExpression() == null)
        throw new ArgumentNullException("Expression");

      return WriteSelectContext(GetExpression(), context);
    }

    /// <summary>
    /// A string alias is used as is and an ISqlNode alias is rendered through the shared writer;
    /// any other alias type throws InvalidOperationException.
    /// </summary>
    private string WriteAlias(IMetadataContext context)
    {
      if (GetAlias() == null)
        throw new ArgumentNullException("Alias");

      if (GetAlias() is string)
        return (string)GetAlias();

      if (GetAlias() is ISqlNode)
      {
        return WriteSelectContext((ISqlNode)GetAlias(), context);
      }

      throw new InvalidOperationException(string.Format("Unexpected alias type '{0}'.", GetAlias().GetType().FullName));
    }

    private string WriteSelectContext(ISqlNode expression, IMetadataContext context)
    {
      IndentedSqlWriter invariantWriter = GetInvariantTextWriter();
      expression.WriteTo(invariantWriter, context);
      return invariantWriter.ToString();
    }

    private StringBuilder stringBuilder;
    private IndentedSqlWriter invariantWriter;
    /// <summary>
    /// Creates the builder, with an initial capacity of 64, and the writer on first use, and
    /// otherwise resets the builder, so each render starts from empty text. Expression and alias
    /// are rendered one after the other through this same instance.
    /// </summary>
    private IndentedSqlWriter GetInvariantTextWriter()
    {
      if (invariantWriter == null)
      {
        stringBuilder = new StringBuilder(64);
        invariantWriter = new IndentedSqlWriter(stringBuilder);
      }
      else
        StringBuilderExtensions.Reset(stringBuilder);

      return invariantWriter;
    }

  }

  internal class BinaryFunctionExpression : ISqlNode
  {
    public TableAlias Second;
    public TableAlias First;

    public BinaryFunctionExpression(TableAlias first, TableAlias second)
    {
      this.First = first;
      Second = second;
    }

    public void WriteTo(IndentedSqlWriter writer, IMetadataContext context)
    {
    }
  }
}
