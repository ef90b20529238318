/*
 * Collects SQL pieces in order, each either a string or a nested ISqlNode, and renders them into
 * an IndentedSqlWriter, recursing into nodes. AppendSpace adds "\r\n" when the quote-identifiers
 * setting is on, which the writer turns into a line break, and a plain space otherwise.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;

  internal class SqlFragmentList : ISqlNode
  {
    private List<object> fragments = new List<object>();

    public SqlFragmentList(IMetadataContext context)
    {
    }

    public void PrependFragment(object fragment)
    {
      // Index 0 places the fragment before everything added so far.
      fragments.Insert(0, fragment);
    }

    public void AppendFragment(object fragment)
    {
      fragments.Add(fragment);
    }

    public void AppendSpace()
    {
      if (ComponentRegistry.ContextSettings.GetQuoteIdentifiers())
      {
        fragments.Add("\r\n");
        return;
      }
      fragments.Add(" ");
    }

    public void AppendFragmentWithSpace(object fragment)
    {
      AppendFragment(fragment);
      AppendSpace();
    }

    public void ClearFragments()
    {
      fragments.Clear();
    }

    public void WriteTo(IndentedSqlWriter writer, IMetadataContext context)
    {
      foreach (object fragment in fragments)
      {
        if (fragment is string)
          writer.Write((string)fragment);
        else if (fragment is ISqlNode)
          ((ISqlNode)fragment).WriteTo(writer, context);
        else
        {
          // Any other fragment, null included, stops rendering with InvalidOperationException, and
          // earlier fragments stay in the writer.
          if (fragment == null)
            throw new InvalidOperationException("Unexpected null value in SQL fragments.");
          throw new InvalidOperationException(String.Format("Unexpected value type: '{0}'.", fragment.GetType().FullName));
        }
      }
    }

    public bool IsEmpty
    {
      get { return fragments.Count == 0; }
    }
  }
}
