using System;
using System.ComponentModel;
using System.Data;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A parameter of an OracleCommand. Until OracleDbType or DbType is set, the type follows the
  /// value (IsTypeInferred). ArrayLength above 0 binds an array of values (ExecuteArray).
  /// </summary>
  [TypeConverter(typeof(ProcedureParameterConverter))]
  public class OracleParameter : DbParameterBase
  {
    private OracleDbType oracleDbType = OracleDbType.VarChar;
    private bool typeInferred = true;
    private int arrayLength;
    private int offset;
    private string objectTypeName = string.Empty;

    public OracleParameter()
    {
    }

    public OracleParameter(string parameterName, object value)
    {
      ParameterName = parameterName;
      Value = value;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType)
    {
      ParameterName = parameterName;
      OracleDbType = oracleType;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size) : this(parameterName, oracleType)
    {
      Size = size;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, ParameterDirection direction) : this(parameterName, oracleType)
    {
      Direction = direction;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, string sourceColumn) : this(parameterName, oracleType)
    {
      SourceColumn = sourceColumn;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size, string sourceColumn) : this(parameterName, oracleType, size)
    {
      SourceColumn = sourceColumn;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, object value, ParameterDirection direction) : this(parameterName, oracleType, direction)
    {
      Value = value;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size, object value, ParameterDirection direction) : this(parameterName, oracleType, value, direction)
    {
      Size = size;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value)
      : this(parameterName, oracleType, size, value, direction)
    {
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      SourceColumnNullMapping = sourceColumnNullMapping;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
      : this(parameterName, oracleType, size, direction, sourceColumn, sourceVersion, false, value)
    {
      IsNullable = isNullable;
      Precision = precision;
      Scale = scale;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value, int offset, string udt)
      : this(parameterName, oracleType, size, direction, isNullable, precision, scale, sourceColumn, sourceVersion, value)
    {
      this.offset = offset;
      ObjectTypeName = udt;
    }

    public OracleParameter(string parameterName, OracleDbType oracleType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value, int offset, string udt)
      : this(parameterName, oracleType, size, direction, isNullable, precision, scale, sourceColumn, sourceVersion, value, offset, udt)
    {
      SourceColumnNullMapping = sourceColumnNullMapping;
    }

    [RefreshProperties(RefreshProperties.All)]
    public OracleDbType OracleDbType
    {
      get
      {
        if (typeInferred && Value != null && !(Value is DBNull))
          return OracleUtils.TypeToOracleDbType(Value is Array && !(Value is byte[]) && ((Array)Value).Length > 0 ? ((Array)Value).GetValue(0).GetType() : Value.GetType());
        return oracleDbType;
      }
      set
      {
        oracleDbType = value;
        typeInferred = false;
      }
    }

    [Browsable(false)]
    public bool IsTypeInferred
    {
      get { return typeInferred; }
    }

    protected override DbType GetDbType()
    {
      return OracleUtils.OracleDbTypeToDbType(OracleDbType);
    }

    protected override void SetDbType(DbType value)
    {
      OracleDbType = OracleUtils.DbTypeToOracleDbType(value);
    }

    public override void ResetDbType()
    {
      oracleDbType = OracleDbType.VarChar;
      typeInferred = true;
    }

    [DefaultValue(0)]
    public int ArrayLength
    {
      get { return arrayLength; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException("ArrayLength");
        arrayLength = value;
      }
    }

    /// <summary>Element index of an array-bound value: the ArrayLength elements of Value; setting one makes Value an object array of that length.</summary>
    public object this[int index]
    {
      get
      {
        Array values = Value as Array;
        return values == null || values is byte[] || index >= values.Length ? null : values.GetValue(index);
      }
      set
      {
        object[] values = Value as object[];
        if (values == null || values.Length != arrayLength)
        {
          Array old = Value as Array;
          values = new object[arrayLength];
          if (old != null && !(old is byte[]))
            Array.Copy(old, values, Math.Min(old.Length, arrayLength));
          Value = values;
        }
        values[index] = value;
      }
    }

    [DefaultValue(0)]
    public int Offset
    {
      get { return offset; }
      set { offset = value; }
    }

    [DefaultValue("")]
    public string ObjectTypeName
    {
      get { return objectTypeName; }
      set { objectTypeName = value ?? string.Empty; }
    }

    [Browsable(false)]
    public object OracleValue
    {
      get { return Value; }
      set { Value = value; }
    }

    protected override DbParameterBase CreateInstance()
    {
      return new OracleParameter();
    }

    protected override void CopyTo(DbParameterBase target)
    {
      base.CopyTo(target);
      OracleParameter parameter = (OracleParameter)target;
      parameter.oracleDbType = oracleDbType;
      parameter.typeInferred = typeInferred;
      parameter.arrayLength = arrayLength;
      parameter.offset = offset;
      parameter.objectTypeName = objectTypeName;
    }
  }
}
