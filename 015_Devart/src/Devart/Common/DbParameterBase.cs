using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The provider-neutral part of a parameter: name, direction, size, source column and value, with
  /// DbType kept by the provider through GetDbType/SetDbType.
  /// </summary>
  public abstract class DbParameterBase : DbParameter, ICloneable
  {
    private string parameterName = string.Empty;
    private ParameterDirection direction = ParameterDirection.Input;
    private bool isNullable;
    private int size;
    private byte precision;
    private byte scale;
    private string sourceColumn = string.Empty;
    private bool sourceColumnNullMapping;
    private DataRowVersion sourceVersion = DataRowVersion.Current;
    private object value;

    protected abstract DbType GetDbType();
    protected abstract void SetDbType(DbType value);
    protected abstract DbParameterBase CreateInstance();

    public override DbType DbType
    {
      get { return GetDbType(); }
      set { SetDbType(value); }
    }

    public override ParameterDirection Direction
    {
      get { return direction; }
      set { direction = value; }
    }

    public override bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public override string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value ?? string.Empty; }
    }

    public override int Size
    {
      get { return size; }
      set
      {
        if (value < 0)
          throw new ArgumentException("Size");
        size = value;
      }
    }

    public new byte Precision
    {
      get { return precision; }
      set { precision = value; }
    }

    public new byte Scale
    {
      get { return scale; }
      set { scale = value; }
    }

    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? string.Empty; }
    }

    public override bool SourceColumnNullMapping
    {
      get { return sourceColumnNullMapping; }
      set { sourceColumnNullMapping = value; }
    }

    public override DataRowVersion SourceVersion
    {
      get { return sourceVersion; }
      set { sourceVersion = value; }
    }

    public override object Value
    {
      get { return value; }
      set { this.value = value; }
    }

    public override void ResetDbType()
    {
      SetDbType(DbType.String);
    }

    public override string ToString()
    {
      return parameterName;
    }

    /// <summary>Copies every common field into target; providers add their own after.</summary>
    protected virtual void CopyTo(DbParameterBase target)
    {
      target.parameterName = parameterName;
      target.direction = direction;
      target.isNullable = isNullable;
      target.size = size;
      target.precision = precision;
      target.scale = scale;
      target.sourceColumn = sourceColumn;
      target.sourceColumnNullMapping = sourceColumnNullMapping;
      target.sourceVersion = sourceVersion;
      ICloneable cloneable = value as ICloneable;
      target.value = cloneable != null && !(value is string) ? cloneable.Clone() : value;
    }

    public object Clone()
    {
      DbParameterBase result = CreateInstance();
      CopyTo(result);
      return result;
    }
  }
}
