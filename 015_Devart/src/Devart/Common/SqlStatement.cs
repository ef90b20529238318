/*
 * Models statements parsed from a DbScript and the data reported when they run. Each SqlStatement
 * records the script's Version when it is built, and every checked accessor or execute call
 * compares that stamp with the script's current Version before delegating back to the script.
 * SqlStatementCollection is a typed list of these statements. The two EventArgs classes carry
 * statement text, start and end ticks, line range and kind, and the error variant adds a writable
 * handled flag. ChildListPropertyDescriptor wraps another descriptor and changes only what
 * GetValue returns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common
{
  #region SqlStatementCollection

  /// <summary>
  /// Typed front over CollectionBase: every method forwards to the inherited List, so the base
  /// class's index checks and exceptions apply unchanged.
  /// </summary>
  internal class SqlStatementCollection : CollectionBase
  {
    /// <summary>
    /// Initializes a new empty instance of the SqlStatementCollection class.
    /// </summary>
    public SqlStatementCollection()
    {
      // empty
    }

    /// <summary>
    /// Represents the entry at the specified index of the CollectionBase.
    /// </summary>
    public SqlStatement this[int index]
    {
      get
      {
        // Casts whatever is stored back to SqlStatement; an index outside zero to Count minus one
        // throws ArgumentOutOfRangeException from the underlying list.
        return ((SqlStatement)(List[index]));
      }
      set
      {
        List[index] = value;
      }
    }

    /// <summary>
    /// Adds an instance of type SqlStatement to the end of this CollectionBase.
    /// </summary>
    public int Add(SqlStatement value)
    {
      // Returns the zero-based position of the new entry, so the third Add on an empty collection
      // returns 2.
      return List.Add(value);
    }

    /// <summary>
    /// Inserts an instance of type SqlStatement into this CollectionBase at the specified index.
    /// </summary>
    public void Insert2(int index, SqlStatement value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Returns the index of a SqlStatement object in the collection.
    /// </summary>
    public int IndexOf2(SqlStatement value)
    {
      // Yields -1 when absent; matching uses reference equality because SqlStatement does not
      // override Equals.
      return List.IndexOf(value);
    }

    /// <summary>
    /// Determines if a SqlStatement is in the collection.
    /// </summary>
    public bool Contains2(SqlStatement value)
    {
      return List.Contains(value);
    }

    /// <summary>
    /// Removes a specified instance of the SqlStatement type from this collection.
    /// </summary>
    public void Remove(SqlStatement value)
    {
      // CollectionBase throws ArgumentException when the statement is not in the list, so check
      // Contains2 first if absence is possible.
      List.Remove(value);
    }

    /// <summary>
    /// Copies the elements of the CollectionBase object to an Array,
    /// starting at a particular Array index.
    /// </summary>
    public void CopyTo2(SqlStatement[] array, int index)
    {
      // The target array needs room for Count elements starting at index, or the copy throws.
      List.CopyTo(array, index);
    }


  }
  #endregion

  #region SqlStatement

  /// <summary>
  /// Immutable handle to one statement of a DbScript; it stays valid only while the script's
  /// Version equals the value captured at construction.
  /// </summary>
  internal class SqlStatement
  {
    #region Fields

    private readonly DbScript script;
    private readonly int i;
    private readonly int startPosition;
    private readonly int endPosition;
    private readonly int lineNumber;
    /// <summary>
    /// Snapshot of script.Version; compared in CheckCacheIndex to detect that the script changed
    /// after this statement was created.
    /// </summary>
    private readonly uint cacheIndex;
    /// <summary>
    /// May be null, in which case GetText asks the script to produce the text on demand.
    /// </summary>
    private readonly string sqlText;
    private readonly StatementKind kind;
    #endregion

    // C-Tor
    protected internal SqlStatement(DbScript s, int index, int startPosition, int endPosition, int lineNumber,
                        string sqlText, StatementKind kind)
    {
      this.script = s;
      this.i = index;
      this.startPosition = startPosition;
      this.endPosition = endPosition;
      this.lineNumber = lineNumber;
      // Reads Version from the script passed in, so s must not be null here even though
      // CheckCacheIndex tests for a null script.
      this.cacheIndex = s.Version;
      this.sqlText = sqlText;
      this.kind = kind;
    }

    public IDataReader ExecuteReader()
    {
      this.CheckCacheIndex();

      // Passes false and hands the script's IDataReader back to the caller.
      return script.Execute(this, false);
    }

    public void Execute()
    {
      this.CheckCacheIndex();

      // Passes true and discards whatever the script returns.
      script.Execute(this, true);
    }

    private void CheckCacheIndex()
    {
      // Example: a statement stamped with Version 3 throws here once the script reports Version 4,
      // so every getter except GetKind fails after the script text changes.
      if ((script == null) || (cacheIndex != script.Version))
        throw new InvalidOperationException("The SqlStatement object is no longer valid due to modification of DbScript.ScriptText property.");
    }

    // Props

    public string GetText()
    {
      this.CheckCacheIndex();

      // Stored text wins; only when none was supplied is the script consulted, after the version
      // check has passed.
      if (sqlText != null)
        return sqlText;

      return script.GetStmtText(this);
    }

    public int GetIndex()
    {
      this.CheckCacheIndex();

      return i;
    }

    public int GetStartPosition()
    {
      this.CheckCacheIndex();

      return startPosition;
    }

    public int GetEndPosition()
    {
      this.CheckCacheIndex();

      return endPosition;
    }

    public int GetLine()
    {
      this.CheckCacheIndex();

      return lineNumber;
    }

    /// <summary>
    /// Skips CheckCacheIndex, so the kind stays readable even after the statement has been
    /// invalidated.
    /// </summary>
    public StatementKind GetKind()
    {
      return kind;
    }
  }
  #endregion

  #region ExecuteErrorEventArgs

  /// <summary>
  /// Carries the failure of one statement run together with its text, timing and line range to
  /// error handlers.
  /// </summary>
  internal sealed class ExecuteErrorEventArgs : EventArgs
  {
    private readonly Exception exception;
    /// <summary>
    /// The only mutable state; handlers set it through SetHandled so the raiser can read it back
    /// with IsHandled after the event.
    /// </summary>
    private bool handled;
    private readonly long endTicks;
    private readonly int startLine;
    private readonly int endLine;
    /// <summary>
    /// Subtracting startTicks from endTicks gives the elapsed ticks, for example 5000 minus 2000
    /// gives 3000.
    /// </summary>
    private readonly long startTicks;
    private readonly string statementText;
    private StatementKind kind;

    public ExecuteErrorEventArgs(Exception exception, string statementText,
                                         long startTicks, long endTicks, int startLine, int endLine, StatementKind kind)
    {
      this.exception = exception;
      this.statementText = statementText;
      this.startTicks = startTicks;
      this.endTicks = endTicks;
      this.startLine = startLine;
      this.endLine = endLine;
      this.kind = kind;
    }

    #region Properties
    /// <summary>
    /// Exception source. 
    /// </summary>
    public Exception GetException()
    {
      return exception;
    }

    /// <summary>
    /// Set to true if need to ignore current error.
    /// </summary>
    public bool IsHandled()
    {
      return handled;
    }

    public void SetHandled(bool value)
    {
      handled = value;
    }

    public string GetStatementText()
    {
      return statementText;
    }

    public long GetStartTicks()
    {
      return startTicks;
    }

    public long GetEndTicks()
    {
      return endTicks;
    }

    public int GetStartLine()
    {
      return startLine;
    }

    public int GetEndLine()
    {
      return endLine;
    }

    public StatementKind GetKind()
    {
      return kind;
    }
    #endregion
  }
  #endregion

  #region StatementEventArgs

  /// <summary>
  /// Same timing, line range and kind data as the error variant, minus the exception and the
  /// handled flag.
  /// </summary>
  internal sealed class StatementEventArgs : EventArgs
  {
    private readonly string sqlText;
    private readonly long endTicks;
    private readonly long startTicks;
    private readonly int startLine;
    private readonly int endLine;
    private StatementKind kind;

    internal StatementEventArgs(string sqlText,
                                           long startTicks, long endTicks, int startLine, int endLine,
                                           StatementKind kind)
    {
      this.sqlText = sqlText;
      this.startTicks = startTicks;
      this.endTicks = endTicks;
      this.startLine = startLine;
      this.endLine = endLine;
      this.kind = kind;
    }

    #region Properties
    public string GetStatementText()
    {
      return sqlText;
    }

    public long GetStartTicks()
    {
      return startTicks;
    }

    public long GetEndTicks()
    {
      return endTicks;
    }

    public int GetStartLine()
    {
      return startLine;
    }

    public int GetEndLine()
    {
      return endLine;
    }

    public StatementKind GetKind()
    {
      return kind;
    }
    #endregion
  }
  #endregion

  #region ChildListPropertyDescriptor

  /// <summary>
  /// Forwards every member to the wrapped descriptor except GetValue, which returns a list instead
  /// of the DataView, and keeps the related DbDataTable for callers to read back.
  /// </summary>
  internal class ChildListPropertyDescriptor : PropertyDescriptor
  {
    private readonly PropertyDescriptor extenderSdescriptor;
    private readonly DbDataTable relation;

    /// <summary>
    /// Takes only the name from the wrapped descriptor and passes no attributes to the base; every
    /// other member below reads from sd.
    /// </summary>
    public ChildListPropertyDescriptor(PropertyDescriptor sd, DbDataTable relation)
      : base(sd.Name, null)
    {
      this.extenderSdescriptor = sd;
      this.relation = relation;
    }

    public override Type ComponentType
    {
      get
      {
        return extenderSdescriptor.ComponentType;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return extenderSdescriptor.IsReadOnly;
      }
    }

    public override Type PropertyType
    {
      get
      {
        return extenderSdescriptor.PropertyType;
      }
    }

    public override bool CanResetValue(object component)
    {
      return extenderSdescriptor.CanResetValue(component);
    }

    public override object GetValue(object component)
    {
      // Requires the wrapped value to be a DataView, otherwise the cast throws
      // InvalidCastException; its Table is then asked for its list through IListSource.
      return ((IListSource)((DataView)extenderSdescriptor.GetValue(component)).Table).GetList();
    }

    public override void ResetValue(object component)
    {
      extenderSdescriptor.ResetValue(component);
    }

    public override void SetValue(object component, object value)
    {
      extenderSdescriptor.SetValue(component, value);
    }

    public override bool ShouldSerializeValue(object component)
    {
      return extenderSdescriptor.ShouldSerializeValue(component);
    }

    override public TypeConverter Converter
    {
      get
      {
        return extenderSdescriptor.Converter;
      }
    }


    /// <summary>
    /// Returns the table given to the constructor unchanged; GetValue never reads or alters it.
    /// </summary>
    internal DbDataTable GetRelation()
    {
      return relation;
    }
  }
  #endregion
}
