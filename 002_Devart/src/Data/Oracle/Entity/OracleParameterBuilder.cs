/*
 * Maps Entity Framework store-parameter descriptions onto Oracle provider parameters of type
 * OracleTypedParameter. CreateParameters builds the list for a stored-procedure call, adding
 * cursor parameters for ref cursors, an aliased result cursor and a function return value.
 * ApplyValue chooses the OracleDbType, or an owner store-type tag, from the CLR DbType and the
 * column's Oracle store type. ApplyParameters rewrites tagged values into Oracle forms (numbers
 * 1/0, 'Y'/'N' text, RAW GUIDs), and AttachParameters reverses this and coerces output numbers to
 * the recorded primitive kind. The owner tag from SetOwner and the kind from SetValueKind carry
 * state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;

using Devart.Common;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Provides methods to bridge ADO.NET 2.0 provider model and ADO.NET Entity Framework provider model.
  /// </summary>
  internal class OracleParameterBuilder : global::Devart.Common.Entity.ParameterBuilder
  {
    public OracleParameterBuilder()
    {
    }

    protected override DbParameterBase CreateParameter()
    {
      // Every parameter this builder produces is an OracleTypedParameter, and the casts in the
      // other methods rely on that.
      return new OracleTypedParameter();
    }

    protected override DbType ResolveGuidDbType(DbParameterBase dbParameter, global::Devart.Common.Entity.ColumnMapping columnMapping)
    {
      // GUIDs always get DbType.Guid whatever the column mapping says, and ApplyValue then gives
      // them the Raw type.
      return DbType.Guid;
    }

    protected override void ApplyValue(DbParameterBase dbParameter, object value, DbType dbType, global::Devart.Common.Entity.ColumnMapping ptk)
    {
      // The mapping's database-specific type is read as an Oracle store type, and together with
      // dbType it drives every choice below.
      OracleStoreType oet = (OracleStoreType)ptk.DatabaseSpecificType;
      OracleTypedParameter parameter = ((OracleTypedParameter)dbParameter);

      // Guid is checked first and returns before any other mapping, so the store type has no
      // effect on it.
      if (dbType == DbType.Guid)
      {
        parameter.OracleDbType = OracleDbType.Raw;
        return;
      }

      if (dbType == DbType.DateTime)
      {
        // Only a Date column maps to Oracle Date; the TimeStamp variants and every other store
        // type map to TimeStamp.
        switch (oet)
        {
          case OracleStoreType.Date:
            parameter.OracleDbType = OracleDbType.Date;
            break;

          case OracleStoreType.TimeStamp:
          case OracleStoreType.TimeStampLocal:
          case OracleStoreType.TimeStampWithTimeZone:
            parameter.OracleDbType = OracleDbType.TimeStamp;
            break;

          default:
            parameter.OracleDbType = OracleDbType.TimeStamp;
            break;
        }

        return;
      }
      else if (dbType == DbType.DateTimeOffset)
      {
        // The offset is kept by building the timestamp from the DateTime part plus the offset text
        // from zzz, such as +05:30. A plain DateTime gets no offset. Any other value, including
        // null, leaves OracleValue untouched, and only the type is set.
        OracleTimeStamp otimeStamp = OracleTimeStamp.Null;
        if (parameter.Value is DateTimeOffset)
        {
          DateTimeOffset dto = (DateTimeOffset)parameter.Value;
          otimeStamp = new OracleTimeStamp(dto.DateTime, dto.ToString("zzz", System.Globalization.CultureInfo.InvariantCulture));
          parameter.OracleValue = otimeStamp;
        }
        else if (parameter.Value is DateTime)
        {
          otimeStamp = new OracleTimeStamp((DateTime)parameter.Value);
          parameter.OracleValue = otimeStamp;
        }

        parameter.OracleDbType = OracleDbType.TimeStampTZ;
        return;
      }

      // String and binary DbTypes fall through to the store-type mapping below, and Boolean is
      // routed by owner tag. Every other DbType is assigned directly and the method returns.
      switch (dbType)
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
        case DbType.String:
        case DbType.StringFixedLength:
        case DbType.Binary:
          break;

        default:
          if (dbType == DbType.Boolean)
          {
            // Booleans get an owner tag instead of a type. Default or Number columns become
            // TrueFalseBoolean, which ApplyParameters sends as Number 1 or 0. Any other store type
            // sets neither a tag nor a DbType.
            switch (oet)
            {
              case OracleStoreType.Boolean:
                parameter.SetOwner(OracleStoreType.Boolean);
                break;
              case OracleStoreType.YesNoBoolean:
                parameter.SetOwner(OracleStoreType.YesNoBoolean);
                break;
              case OracleStoreType.Default:
              case OracleStoreType.Number:
                parameter.SetOwner(OracleStoreType.TrueFalseBoolean);
                break;
            }
            return;
          }
          parameter.DbType = dbType;
          return;
      }

      // Binary on a Raw column is the only binary case handled here. Other binary store types fall
      // into the switch below; Blob, for example, matches no case, so nothing is set.
      if (dbType == DbType.Binary && oet == OracleStoreType.Raw)
      {
        parameter.OracleDbType = OracleDbType.Raw;
        return;
      }

      switch (oet)
      {
        case OracleStoreType.Varchar2:
          parameter.OracleDbType = OracleDbType.VarChar;
          break;
        case OracleStoreType.Char:
          parameter.OracleDbType = OracleDbType.Char;
          break;
        case OracleStoreType.NVarchar2:
          parameter.OracleDbType = OracleDbType.NVarChar;
          break;
        case OracleStoreType.NChar:
          parameter.OracleDbType = OracleDbType.NChar;
          break;
        case OracleStoreType.NClob:
          parameter.OracleDbType = OracleDbType.NClob;
          break;
        case OracleStoreType.Clob:
          parameter.OracleDbType = OracleDbType.Clob;
          break;
        case OracleStoreType.Long:
          parameter.OracleDbType = OracleDbType.Long;
          break;
        case OracleStoreType.Xml:
          parameter.OracleDbType = OracleDbType.Xml;
          break;
        case OracleStoreType.LongRaw:
          parameter.OracleDbType = OracleDbType.LongRaw;
          break;
        // Guid and RefCursor columns set only an owner tag, which ApplyParameters acts on later.
        case OracleStoreType.Guid:
          parameter.SetOwner(OracleStoreType.Guid);
          break;
        case OracleStoreType.RefCursor:
          parameter.SetOwner(OracleStoreType.RefCursor);
          break;
        // These store types need no explicit type here, the same as any store type without a case.
        case OracleStoreType.Date:
        case OracleStoreType.Double:
        case OracleStoreType.Float:
        case OracleStoreType.Integer:
        case OracleStoreType.IntervalDS:
        case OracleStoreType.IntervalYM:
        case OracleStoreType.PLS_Integer:
          break;
      }
    }

    /// <summary>
    /// Returns the first parameter with the same OracleDbType, direction and size and a value equal
    /// by object.Equals, so two null values match; returns null when none matches. A list entry
    /// that is not an OracleTypedParameter makes the foreach cast throw InvalidCastException.
    /// </summary>
    protected override DbParameterBase FindMatchingParameter(List<DbParameterBase> columnParameters, DbParameterBase parameter)
    {
      OracleTypedParameter param = (OracleTypedParameter)parameter;

      foreach (OracleTypedParameter info in columnParameters)
        if (info.OracleDbType == param.OracleDbType &&
          info.Direction == param.Direction &&
          info.Size == param.Size &&
          object.Equals(info.Value, param.Value))
          return info;

      return null;
    }

    public override List<DbParameterBase> CreateParameters(global::Devart.Common.Entity.StoredProcedure2 entityParameters)
    {
      List<DbParameterBase> parameters = new List<DbParameterBase>();
      foreach (global::Devart.Common.Entity.DbParameter2 storeParam in entityParameters.Parameters)
      {
        OracleTypedParameter parameter = (OracleTypedParameter)CreateParameter();

        // AttachParameters later converts output values back to the primitive kind recorded here.
        parameter.SetValueKind(storeParam.GetValueType());

        parameter.ParameterName = storeParam.ParameterName;

        OracleStoreType oet = (OracleStoreType)storeParam.GetFlags();

        if (storeParam.Mode == global::Devart.Common.Entity.ParameterMode.In)
        {
          // In-mode ref cursors are forced to cursor parameters: RefCursor becomes an Output
          // parameter and SubRefCursor a ReturnValue. Both skip SetParameterType and the
          // mode-based direction.
          if (oet == OracleStoreType.RefCursor || oet == OracleStoreType.SubRefCursor)
          {
            parameter.OracleDbType = OracleDbType.Cursor;
            if (oet == OracleStoreType.RefCursor)
              parameter.Direction = ParameterDirection.Output;
            else
              parameter.Direction = ParameterDirection.ReturnValue;
            parameters.Add(parameter);
            continue;
          }
        }

        SetParameterType(parameter, storeParam);
        parameter.Direction = ToParameterDirection(storeParam.Mode);
        parameters.Add(parameter);
      }

      // A non-empty alias adds one more Output cursor, named by the alias, after all declared
      // parameters.
      if (!String.IsNullOrEmpty(entityParameters.Alias))
      {
        OracleTypedParameter parameter = (OracleTypedParameter)CreateParameter();
        parameter.SetValueKind(global::Devart.Common.Entity.PrimitiveKind.Unknown);
        parameter.ParameterName = entityParameters.Alias;
        parameter.Direction = ParameterDirection.Output;
        parameter.OracleDbType = OracleDbType.Cursor;
        parameters.Add(parameter);
      }

      // For a read-only call, the store type in the flags adds a trailing ReturnValue parameter.
      // With store type None the parameter is created but never added, and GetParameterDbType
      // throws for store types it does not list.
      if (entityParameters.IsReadOnly)
      {
        OracleStoreType oet = (OracleStoreType)entityParameters.GetFlags();

        OracleTypedParameter parameter = (OracleTypedParameter)CreateParameter();
        parameter.SetValueKind(global::Devart.Common.Entity.PrimitiveKind.Unknown);
        parameter.Direction = ParameterDirection.ReturnValue;
        if (oet != OracleStoreType.None)
        {
          if (oet == OracleStoreType.RefCursor)
          {
            parameter.OracleDbType = OracleDbType.Cursor;
          }
          else
            parameter.OracleDbType = GetParameterDbType(oet);
          parameters.Add(parameter);
        }
      }

      return parameters;
    }

    /// <summary>
    /// Maps a store type to the provider type of a return value. YesNoBoolean uses Char because its
    /// values are 'Y' and 'N', and unlisted types such as Guid or Boolean throw
    /// InvalidOperationException.
    /// </summary>
    private OracleDbType GetParameterDbType(OracleStoreType oet)
    {
      switch (oet)
      {
        case OracleStoreType.Float:
          return OracleDbType.Float;
        case OracleStoreType.Double:
          return OracleDbType.Double;
        case OracleStoreType.Char:
          return OracleDbType.Char;
        case OracleStoreType.NClob:
          return OracleDbType.NClob;
        case OracleStoreType.NChar:
          return OracleDbType.NChar;
        case OracleStoreType.Clob:
          return OracleDbType.Clob;
        case OracleStoreType.Blob:
          return OracleDbType.Blob;
        case OracleStoreType.Raw:
          return OracleDbType.Raw;
        case OracleStoreType.Date:
          return OracleDbType.Date;
        case OracleStoreType.TimeStampLocal:
          return OracleDbType.TimeStampLTZ;
        case OracleStoreType.TimeStampWithTimeZone:
          return OracleDbType.TimeStampTZ;
        case OracleStoreType.TimeStamp:
          return OracleDbType.TimeStamp;
        case OracleStoreType.IntervalDS:
          return OracleDbType.IntervalDS;
        case OracleStoreType.IntervalYM:
          return OracleDbType.IntervalYM;
        case OracleStoreType.NVarchar2:
          return OracleDbType.NVarChar;
        case OracleStoreType.Varchar2:
          return OracleDbType.VarChar;
        case OracleStoreType.Long:
          return OracleDbType.Long;
        case OracleStoreType.LongRaw:
          return OracleDbType.LongRaw;
        case OracleStoreType.RowId:
          return OracleDbType.RowId;
        case OracleStoreType.Xml:
          return OracleDbType.Xml;
        case OracleStoreType.Number:
          return OracleDbType.Number;
        case OracleStoreType.YesNoBoolean:
          return OracleDbType.Char;
        default:
          throw new InvalidOperationException(String.Format("Unexpected store type '{0}'.", oet));
      }
    }
    #region ApplyEntityParameters

    /// <summary>
    /// Each element is cast to OracleParameter, but only OracleTypedParameter instances are
    /// processed. Cursor parameters are skipped, and the owner tag set by ApplyValue selects the
    /// rewrite.
    /// </summary>
    public override void ApplyParameters(IEnumerable<DbParameter> dbParameters, global::Devart.Common.Entity.ProviderVersionBase hook)
    {
      foreach (OracleParameter parameter in dbParameters)
      {
        OracleTypedParameter oracleParameter = parameter as OracleTypedParameter;
        if (((object)oracleParameter) == null)
          continue;

        if (parameter.OracleDbType == OracleDbType.Cursor)
          continue;
        OracleStoreType oet = oracleParameter.GetOwner();
        switch (oet)
        {
          case OracleStoreType.SubRefCursor:
            continue;

          // A bool value becomes a number, true to 1 and false to 0. The type is forced to Number
          // even when the value is null or not a bool.
          case OracleStoreType.TrueFalseBoolean:
            if (((OracleParameter)oracleParameter).Value != null && ((OracleParameter)oracleParameter).Value is bool)
              ((OracleParameter)oracleParameter).OracleValue = ((bool)((OracleParameter)oracleParameter).Value) ? (object)1 : (object)0;
            oracleParameter.OracleDbType = OracleDbType.Number;
            continue;

          case OracleStoreType.YesNoBoolean:
            if (((OracleParameter)oracleParameter).Value != null && ((OracleParameter)oracleParameter).Value is bool)
              ((OracleParameter)oracleParameter).OracleValue = ((bool)((OracleParameter)oracleParameter).Value) ? (object)"Y" : (object)"N";
            oracleParameter.OracleDbType = OracleDbType.Char;
            continue;

          // A value that is already a Guid or a byte array is left as it is. Otherwise the value
          // is read as text, cleared, and given the Raw type; empty or null text leaves it null.
          // Other text is parsed into a Guid, which throws FormatException if the text is not
          // valid GUID text.
          case OracleStoreType.Guid:
            if ((oracleParameter.Value is Guid) ||
              (oracleParameter.Value is byte[]))
              continue;

            string strValue = oracleParameter.Value as string;
            oracleParameter.Value = null;
            oracleParameter.OracleDbType = OracleDbType.Raw;
            if (String.IsNullOrEmpty(strValue))
            {
              oracleParameter.Value = null;
              continue;
            }
            oracleParameter.Value = new Guid(strValue);
            continue;

          // Only RefCursor owners reach the code after the switch; every other case moves on to
          // the next parameter.
          case OracleStoreType.RefCursor:
            break;

          default:
            continue;
        }

        // A ref cursor that is not input-only is switched to the Cursor type, while an Input one
        // keeps its type.
        if (parameter.Direction != ParameterDirection.Input)
        {
          if (oracleParameter.OracleDbType != OracleDbType.Cursor)
          {
            oracleParameter.OracleDbType = OracleDbType.Cursor;
          }
        }
      }
    }

    /// <summary>
    /// Turns returned values back from their Oracle forms. It skips parameters that are not typed,
    /// cursors, and null or DBNull values. It then converts by the Raw type first, then by owner
    /// tag, then by output direction.
    /// </summary>
    public override void AttachParameters(IEnumerable<DbParameter> dbParameters, global::Devart.Common.Entity.ProviderVersionBase hook)
    {
      foreach (OracleParameter parameter in dbParameters)
      {
        OracleTypedParameter oracleParameter = parameter as OracleTypedParameter;
        if (oracleParameter == null)
          continue;

        if (parameter.OracleDbType == OracleDbType.Cursor)
          continue;

        if (oracleParameter.Value == null || oracleParameter.Value is DBNull)
          continue;

        // A Raw value of exactly 16 bytes becomes a Guid; other lengths stay as byte arrays.
        if (oracleParameter.OracleDbType == OracleDbType.Raw)
        {
          if (oracleParameter.Value is byte[])
          {
            byte[] gValue = oracleParameter.Value as byte[];
            if (gValue.Length == 16)
              oracleParameter.Value = new Guid(gValue);
          }
        }
        else if (oracleParameter.GetOwner() == OracleStoreType.TrueFalseBoolean)
        {
          // Any nonzero OracleNumber becomes true and zero becomes false, and the type changes to
          // Boolean.
          if (oracleParameter.OracleValue is OracleNumber)
          {
            oracleParameter.OracleValue = (((OracleNumber)oracleParameter.OracleValue) != (OracleNumber)0);
            oracleParameter.OracleDbType = OracleDbType.Boolean;
          }
        }
        else if (oracleParameter.GetOwner() == OracleStoreType.YesNoBoolean)
        {
          if (oracleParameter.OracleValue is string)
          {
            // Only an exact "Y" becomes true; any other string, such as "N" or "y", becomes false.
            oracleParameter.OracleValue = ((string)oracleParameter.OracleValue == "Y");
            oracleParameter.OracleDbType = OracleDbType.Boolean;
          }
        }
        else if (oracleParameter.Direction == ParameterDirection.InputOutput || oracleParameter.Direction == ParameterDirection.Output)
        {
          // Output values are coerced to the kind recorded by SetValueKind, so a decimal 42 for an
          // Int32 kind becomes the int 42. Convert throws OverflowException when a value does not
          // fit, and kinds without a case are left unchanged.
          global::Devart.Common.Entity.PrimitiveKind ptk = oracleParameter.GetValueKind();
          switch (ptk)
          {
            case global::Devart.Common.Entity.PrimitiveKind.Int32:
              oracleParameter.Value = Convert.ToInt32(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.Int64:
              oracleParameter.Value = Convert.ToInt64(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.Decimal:
              oracleParameter.Value = Convert.ToDecimal(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.Double:
              oracleParameter.Value = Convert.ToDouble(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.Single:
              oracleParameter.Value = Convert.ToSingle(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.Int16:
              oracleParameter.Value = Convert.ToInt16(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.Byte:
              oracleParameter.Value = Convert.ToByte(oracleParameter.Value);
              break;
            case global::Devart.Common.Entity.PrimitiveKind.SByte:
              oracleParameter.Value = Convert.ToSByte(oracleParameter.Value);
              break;
          }
        }
      }
    }
    #endregion

    /// <devdoc>
    /// <para>Creates an <see cref='OracleParameter'/>.</para>
    /// </devdoc>
    /// <overloads>
    /// <para>Creates an <see cref='OracleParameter'/>.</para>
    /// </overloads>
    public OracleTypedParameter AddParameter(OracleDbType dbType, ParameterDirection direction, string parameterName)
    {
      OracleTypedParameter param = new OracleTypedParameter();
      param.ParameterName = parameterName;
      param.OracleDbType = dbType;
      param.Direction = direction;
      // The returned object is the same one held in the collection, so later changes by the caller
      // show there too.
      GetParameters().Add(param);
      return param;
    }

    /// <summary>
    /// A shared instance; the public constructor still allows separate ones to be created.
    /// </summary>
    internal static OracleParameterBuilder Instance = new OracleParameterBuilder();
  }

}
