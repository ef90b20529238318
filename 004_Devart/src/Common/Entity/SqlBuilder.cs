/*
 * Collects SQL output as an ordered list of strings and nested SqlFragment objects. WriteTo then
 * writes them in order to an IndentingWriter, recursing into each nested fragment. In multi-line
 * formatting a separator becomes "\r\n", which IndentingWriter.Write turns into a real line break;
 * otherwise it is a single space.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class SqlBuilder : SqlFragment
  {
    private List<Object> fragments = new List<Object>();

    public SqlBuilder(SqlGenerator generator)
    {
    }

    public void PrependFragment(object fragment)
    {
      // Inserting at index 0 shifts the existing fragments, so the most recently prepended
      // fragment is written first.
      fragments.Insert(0, fragment);
    }

    public void AppendFragment(object fragment)
    {
      fragments.Add(fragment);
    }

    public void AppendSeparator()
    {
      if (ProviderSettings.Formatting().MultiLine())
      {
        fragments.Add("\r\n");
      }
      else
      {
        fragments.Add(" ");        
      }
    }

    public void AppendFragmentWithSeparator(object fragment)
    {
      this.AppendFragment(fragment);
      this.AppendSeparator();
    }

    public void Clear()
    {
      fragments.Clear();
    }

    public void WriteTo(IndentingWriter writer, SqlGenerator generator)
    {
      foreach (Object @in in fragments)
      {
        if (@in is string)
        {
          writer.Write((string)@in);
        }
        else if (@in is SqlFragment)
        {
          ((SqlFragment)@in).WriteTo(writer, generator);
        }
        else
        {
          // Any element that is neither a string nor a SqlFragment, null included, stops the write
          // with InvalidOperationException. Text written before it stays in the writer.
          if (@in == null)
          {
            throw new InvalidOperationException("Unexpected null value in SQL fragments.");
          }
          else
          {
            throw new InvalidOperationException(string.Format("Unexpected value type: '{0}'.", @in.GetType().FullName));
          }
        }
      }
    }

    public bool IsEmpty
    {
      get { return fragments.Count == 0; }
    }
  }
}
