/*
 * Oracle parameter for the entity provider. It maps DateTimeOffset to Oracle TimeStampTZ in both
 * directions and also carries the entity type code, primitive kind and deferred flag. Setting
 * Value with a DateTimeOffset switches the Oracle type to TimeStampTZ and stores an
 * OracleTimeStamp built from the clock time and an offset string; other values go straight to the
 * base. Clone copies these extra fields plus the base settings to a new instance.
 */
using System;
using System.Data;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleDbParameter : OracleParameter, ICloneable, TypedExpression
  {
    private OracleEntityDbType entityDbType;
    private PrimitiveTypeKind primitiveKind;
    private bool isDeferred;

    public OracleDbParameter()
    {
    }

    public OracleDbParameter(string parameterName, object value)
      : base(parameterName, value)
    {
    }

    protected override DbType GetDbType()
    {
      // A TimeStampTZ parameter reports DbType.DateTimeOffset. Setting DbType.DateTimeOffset in
      // SetDbType selects TimeStampTZ, so the two mappings round-trip.
      if (base.OracleDbType == OracleDbType.TimeStampTZ)
      {
        return DbType.DateTimeOffset;
      }

      return base.GetDbType();
    }

    protected override void SetDbType(DbType dbType)
    {
      if (dbType == DbType.DateTimeOffset)
      {
        base.OracleDbType = OracleDbType.TimeStampTZ;
      }
      else
      {
        base.SetDbType(dbType);
      }
    }

    public override ParameterDirection Direction
    {
      get
      {
        return base.Direction;
      }

      set
      {
        if (base.Direction != value)
        {
          // A Cursor parameter whose value is neither a Guid nor a DateTimeOffset ignores a change
          // to Input and keeps its current direction. Any other change is passed to the base.
          if (!(this.Value is Guid) && !(this.Value is DateTimeOffset) && base.OracleDbType == OracleDbType.Cursor && value == ParameterDirection.Input)
          {
            return;
          }

          base.Direction = value;
        }
      }
    }

    public override object Value
    {
      get { return base.Value; }
      set { this.ApplyValue(value); }
    }

    private void ApplyValue(object value)
    {
      if (value is DateTimeOffset)
      {
        base.Value = null;
        base.OracleDbType = OracleDbType.TimeStampTZ;

        DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
        
        // The offset string is a sign followed by two-digit absolute hours and minutes. For
        // example, an offset of -05:30 gives Hours -5 and Minutes -30, which become "-05:30"; a
        // zero offset gives "+00:00". DateTime supplies the clock time without the offset.
        OracleTimeStamp timeStamp = new OracleTimeStamp(dateTimeOffset.DateTime, string.Format("{0}{1:00}:{2:00}", dateTimeOffset.Offset < TimeSpan.Zero ? "-" : "+", Math.Abs(dateTimeOffset.Offset.Hours), Math.Abs(dateTimeOffset.Offset.Minutes)));
        base.OracleValue = timeStamp;
      }
      else
      {
        base.Value = value;
      }
    }

    internal OracleEntityDbType GetEntityDbType()
    {
      return entityDbType;
    }

    internal void SetEntityDbType(OracleEntityDbType value)
    {
      entityDbType = value;
    }

    internal PrimitiveTypeKind GetPrimitiveKind()
    {
      return primitiveKind;
    }

    internal void SetPrimitiveKind(PrimitiveTypeKind value)
    {
      primitiveKind = value;
    }

    internal bool GetIsDeferred()
    {
      return isDeferred;
    }

    internal void SetIsDeferred(bool value)
    {
      isDeferred = value;
    }

    PrimitiveTypeKind TypedExpression.PrimitiveTypeKind
    {
      get { return this.GetPrimitiveKind(); }
      set { this.SetPrimitiveKind(value); }
    }

    int TypedExpression.DatabaseSpecificType
    {
      // Exposes the entity type code as an int through TypedExpression. The setter casts back, and
      // casting to an enum does not check that the value is a defined member.
      get { return (int) this.GetEntityDbType(); }
      set { this.SetEntityDbType((OracleEntityDbType) value); }
    }

    public object Clone()
    {
      OracleDbParameter oracleParameter = new OracleDbParameter();
      oracleParameter.SetEntityDbType(this.GetEntityDbType());
      oracleParameter.SetPrimitiveKind(this.GetPrimitiveKind());
      oracleParameter.SetIsDeferred(this.GetIsDeferred());
      oracleParameter.ParameterName = this.ParameterName;
      oracleParameter.OracleDbType = base.OracleDbType;
      oracleParameter.Size = this.Size;
      // Direction is set after OracleDbType and before Value, so for a Cursor source the setter's
      // check sees the Cursor type and no value yet.
      oracleParameter.Direction = this.Direction;
      oracleParameter.ArrayLength = base.ArrayLength;
      // This goes through ApplyValue, so a DateTimeOffset value again becomes a TimeStampTZ
      // OracleTimeStamp on the clone.
      oracleParameter.Value = this.Value;
      // For TimeStampTZ the OracleValue is also copied. An exception from that copy is caught and
      // ignored, so Clone still returns the parameter with everything set so far.
      if (base.OracleDbType == OracleDbType.TimeStampTZ)
      {
        try
        {
          oracleParameter.OracleValue = base.OracleValue;
        }
        catch
        {
        }
      }

      oracleParameter.ObjectTypeName = base.ObjectTypeName;
      return oracleParameter;
    }
  }
}
