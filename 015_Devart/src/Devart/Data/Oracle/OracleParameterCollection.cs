/*
 * Holds the parameters of an OracleCommand, typed as OracleParameter. Each AddParameter and Add
 * overload builds an OracleParameter from its arguments and passes it to
 * AddParameter(OracleParameter), which adds it to the base collection and returns the same
 * instance. The collection is tied to its command through the internal constructor or
 * SetOwningCommand. Refresh resets that command, and ApplyCursorRule lets a replacing parameter
 * keep the Cursor type of the parameter it replaces.
 */
using System;
using System.Globalization;
using System.Data;
using System.Data.Common;

using System.Collections;
using System.ComponentModel;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// ListBindable(false) marks the collection as not usable as a data-binding list. The Editor
  /// attribute names the designer editor used for it.
  /// </summary>
  [Editor("Microsoft.VSDesigner.Data.Design.DBParametersEditor, Microsoft.VSDesigner", "System.Drawing.Design.UITypeEditor, System.Drawing")]
  [ListBindable(false)]
  public class OracleParameterCollection : DbParameterCollectionBase, IList, ICollection, IEnumerable
  {
    // Methods
    public OracleParameterCollection()
    {
    }

    /// <summary>
    /// The public constructor leaves owningCommand null; this one attaches the command immediately.
    /// </summary>
    internal OracleParameterCollection(OracleCommand command)
    {
      this.owningCommand = command;
    }

    public OracleParameter AddParameter(string parameterName, object value)
    {
      return this.AddParameter(new OracleParameter(parameterName, value));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, ParameterDirection direction)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, direction));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, string sourceColumn)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, sourceColumn));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size, string sourceColumn)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size, sourceColumn));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, object value, ParameterDirection direction)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, value, direction));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size, object value, ParameterDirection direction)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size, value, direction));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size, direction, sourceColumn, sourceVersion, sourceColumnNullMapping, value));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size, direction, isNullable, precision, scale, sourceColumn, sourceVersion, value));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value, int offset, string udt)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size, direction, isNullable, precision, scale, sourceColumn, sourceVersion, value, offset, udt));
    }

    public OracleParameter AddParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value, int offset, string udt)
    {
      return this.AddParameter(new OracleParameter(parameterName, oracleType, size, direction, isNullable, precision, scale, sourceColumn, sourceVersion, sourceColumnNullMapping, value, offset, udt));
    }
    
    /// <summary>
    /// Returns the argument itself, so the caller can keep configuring the parameter it passed in.
    /// </summary>
    public OracleParameter AddParameter(OracleParameter parameter)
    {
      base.Add((object)parameter);
      return parameter;
    }

    /// <summary>
    /// The base refresh runs first. The owning command is reset only when one is attached, because
    /// CommandOwner simply returns owningCommand.
    /// </summary>
    protected override void Refresh()
    {
      base.Refresh();
      if (this.CommandOwner != null)
        this.owningCommand.Reset();
    }

    /// <summary>
    /// Both checks throw ArgumentException with an ErrorMessages text formatted with the full name
    /// Devart.Data.Oracle.OracleParameter. Null is tested first, so it gets its own message.
    /// </summary>
    protected override void ValidateParameter(object item)
    {
      if (item == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.GetString("ParameterNull"), new object[] { typeof(OracleParameter).ToString() }));
      if (!(item is OracleParameter))
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.GetString("InvalidParameterType"), new object[] { typeof(OracleParameter).ToString() }));
    }
   
    /// <summary>
    /// Hides the base indexer so callers get OracleParameter without a cast. The getter casts
    /// whatever GetParameter returns, and the setter passes the value to SetParameter.
    /// </summary>
    public new OracleParameter this[int parameterIndex]
    {
      get
      {
        return (OracleParameter)GetParameter(parameterIndex);
      }
      set
      {
        SetParameter(parameterIndex, value);
      }
    }

    public new OracleParameter this[string parameterName]
    {
      get
      {
        return (OracleParameter)GetParameter(parameterName);
      }
      set
      {
        SetParameter(parameterName, value);
      }
    }

    /// <summary>
    /// Tells the base class which element type this collection holds.
    /// </summary>
    protected override Type ParameterType
    {
      get
      { 
        return typeof(OracleParameter); 
      }
    }

    protected internal void SetOwningCommand(OracleCommand commandValue)
    {
      this.owningCommand = commandValue;
    }

    /// <summary>
    /// Reads the same field that OwningCommand() returns; it is null when no command is attached.
    /// </summary>
    protected override DbCommandBase CommandOwner
    {
      get
      { 
        return this.owningCommand; 
      }
    }

    internal OracleCommand OwningCommand()
    {
      return this.owningCommand;
    }

    /// <summary>
    /// Same as AddParameter(parameterName, value); each Add overload is a shorthand for the
    /// matching AddParameter.
    /// </summary>
    public OracleParameter Add(string parameterName, object value)
    {
      return this.AddParameter(new OracleParameter(parameterName, value));
    }

    public OracleParameter Add(string parameterName, OracleDbType oracleType)
    {
      return this.AddParameter(parameterName, oracleType);
    }

    public OracleParameter Add(string parameterName, OracleDbType oracleType, ParameterDirection direction)
    {
      return this.AddParameter(parameterName, oracleType, direction);
    }

    /// <summary>
    /// Compares value with the parameter currently at index. If value's type was inferred, its
    /// direction is not Input, and the current parameter has the same direction and type Cursor,
    /// value is switched to Cursor. For example, an Output parameter whose type was inferred from
    /// its value, placed over an Output Cursor parameter, stays a Cursor. The base rule then runs
    /// on the result.
    /// </summary>
    protected override void ApplyCursorRule(int index, DbParameter value)
    {
      OracleParameter parameter = (OracleParameter)value;
      if (parameter.IsTypeInferred && parameter.Direction != ParameterDirection.Input)
      {
        // Reads the parameter at the given position, so index must already be valid.
        OracleParameter existing = (OracleParameter)GetParameter(index);
        if (parameter.Direction == existing.Direction && existing.OracleDbType == OracleDbType.Cursor)
          parameter.OracleDbType = OracleDbType.Cursor;
      }
      base.ApplyCursorRule(index, value);
    }

    // Fields
    private OracleCommand owningCommand;
  }
}
