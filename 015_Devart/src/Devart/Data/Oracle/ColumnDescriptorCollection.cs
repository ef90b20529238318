/*
 * Exposes an untyped statement list as a typed list of DirectPathColumn objects. The generic IList
 * and ICollection members pass straight through to the inherited List store and cast items on the
 * way out, so the untyped and typed views share one set of items. Typed enumeration wraps the base
 * enumerator in a nested adapter that casts each element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The generic list interfaces are implemented explicitly where their signatures clash with
  /// inherited untyped members, so typed callers still reach the same List storage.
  /// </summary>
  [DefaultMember("Item")]
  internal class ColumnDescriptorCollection : SqlStatementCollection, IList<DirectPathColumn>
  {
    /// <summary>
    /// Reading casts the stored object, so an item added through the untyped base list that is not
    /// a DirectPathColumn throws InvalidCastException here.
    /// </summary>
    DirectPathColumn IList<DirectPathColumn>.this[int index]
    {
      get
      {
        return (DirectPathColumn)List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    public int AddColumn(DirectPathColumn column)
    {
      return List.Add(column);
    }

    public void Insert(int index, DirectPathColumn column)
    {
      List.Insert(index, column);
    }

    public int IndexOf(DirectPathColumn column)
    {
      return List.IndexOf(column);
    }

    public bool Contains(DirectPathColumn value)
    {
      return List.Contains(value);
    }

    public void RemoveColumn(DirectPathColumn column)
    {
      List.Remove(column);
    }

    public void CopyTo(DirectPathColumn[] array, int index)
    {
      List.CopyTo(array, index);
    }

    void ICollection<DirectPathColumn>.Add(DirectPathColumn item)
    {
      AddColumn(item);
    }

    bool ICollection<DirectPathColumn>.Remove(DirectPathColumn item)
    {
      RemoveColumn(item);
      return true;
    }

    bool ICollection<DirectPathColumn>.IsReadOnly
    {
      get
      {
        return List.IsReadOnly;
      }
    }

    /// <summary>
    /// Wraps the base class enumerator so that foreach over the typed interface yields
    /// DirectPathColumn values.
    /// </summary>
    IEnumerator<DirectPathColumn> IEnumerable<DirectPathColumn>.GetEnumerator()
    {
      return new TypedEnumerator(GetEnumerator());
    }

    private class TypedEnumerator : IEnumerator<DirectPathColumn>
    {
      public TypedEnumerator(IEnumerator enumerator)
      {
        this.enumerator = enumerator;
      }

      public DirectPathColumn Current
      {
        get
        {
          return (DirectPathColumn)enumerator.Current;
        }
      }

      object IEnumerator.Current
      {
        get
        {
          return enumerator.Current;
        }
      }

      /// <summary>
      /// Disposes the wrapped enumerator only if it implements IDisposable, then drops the
      /// reference, so a second call does nothing.
      /// </summary>
      public void Dispose()
      {
        if (enumerator != null)
        {
          IDisposable disposable = enumerator as IDisposable;
          if (disposable != null)
          {
            disposable.Dispose();
          }
          enumerator = null;
        }
      }

      public bool MoveNext()
      {
        return enumerator.MoveNext();
      }

      public void Reset()
      {
        enumerator.Reset();
      }

      private IEnumerator enumerator;
    }
  }

  /// <summary>
  /// A statement from the script parser that also carries the parameter metadata passed to its
  /// constructor.
  /// </summary>
  internal class DirectPathColumn : SqlStatement
  {
    internal DirectPathColumn(OracleScriptParser parser, int startPosition, int endPosition, int line, int index, string text, StatementKind kind, ParameterMetadata metadata)
      : base(parser, startPosition, endPosition, line, index, text, kind)
    {
      this.metadata = metadata;
    }

    public ParameterMetadata Metadata
    {
      get
      {
        return metadata;
      }
    }

    /// <summary>
    /// Runs the statement through ExecuteReader and casts the result, so a reader of any other type
    /// throws InvalidCastException.
    /// </summary>
    public OracleReaderBase DataType()
    {
      return (OracleReaderBase)ExecuteReader();
    }

    private readonly ParameterMetadata metadata;
  }
}
