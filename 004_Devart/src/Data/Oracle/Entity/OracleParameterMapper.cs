/*
 * Builds and binds Oracle parameters for entity commands. SetParameterDbType picks an OracleDbType
 * from the generic DbType and the OracleEntityDbType carried in the expression, and for booleans,
 * guid strings and cursors it records that entity type on the parameter instead. Before execution,
 * BindInputParameters reads the recorded type to rewrite values, for example turning a bool into
 * 1/0 or "Y"/"N", or a guid string into a Guid bound as RAW. After execution, BindOutputParameters
 * converts returned values back. CreateProcedureParameters lays out arguments, ref-cursor outputs
 * and return values for stored routine calls, and FindMatchingParameter lets equal parameters be
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleParameterMapper : ParameterBuilder
  {
    public OracleParameterMapper()
    {
    }

    /// <summary>
    /// Every parameter this mapper creates is an OracleDbParameter, and the casts below rely on
    /// that.
    /// </summary>
    protected override DbParameterBase CreateParameter()
    {
      return new OracleDbParameter();
    }

    /// <summary>
    /// Guids always resolve to DbType.Guid, which SetParameterDbType then binds as RAW.
    /// </summary>
    protected override DbType ResolveGuidDbType(DbParameterBase parameter, TypedExpression expression)
    {
      return DbType.Guid;
    }

    protected override void SetParameterDbType(DbParameterBase parameter, object value, DbType dbType,
      TypedExpression expression)
    {
      // The expression's store-specific type is read as an OracleEntityDbType. The branches below
      // are checked in order, so spatial kinds and DependentSpatialSrid take precedence over the
      // generic DbType.
      OracleEntityDbType entityDbType = (OracleEntityDbType) expression.DatabaseSpecificType;

      OracleDbParameter parameterEx = (OracleDbParameter) parameter;

      if (PrimitiveTypeKindExtensions.IsSpatialKind(expression.PrimitiveTypeKind))
      {
        ConvertSpatialParameter(parameterEx);
      }
      else if (entityDbType == OracleEntityDbType.DependentSpatialSrid)
      {
        NormalizeBinaryParameter(parameterEx);
      }
      else if (dbType == DbType.Guid)
      {
        parameterEx.OracleDbType = OracleDbType.Raw;
      }
      else if (dbType == DbType.DateTime)
      {
        // Date maps to DATE; every other store type, including the three timestamp variants, maps
        // to TIMESTAMP.
        if (entityDbType == OracleEntityDbType.Date)
          parameterEx.OracleDbType = OracleDbType.Date;
        else if (entityDbType == OracleEntityDbType.TimeStamp
                   || entityDbType == OracleEntityDbType.TimeStampLTZ
                   || entityDbType == OracleEntityDbType.TimeStampTZ
                   )
          parameterEx.OracleDbType = OracleDbType.TimeStamp;
        else
          parameterEx.OracleDbType = OracleDbType.TimeStamp;
      }
      else if (dbType == DbType.DateTimeOffset)
      {
        OracleTimeStamp oraTimeStamp = OracleTimeStamp.Null;
        // The offset is written as a sign plus two-digit hours and minutes, so an offset of -3:30
        // gives "-03:30", and it is paired with the local clock time. A plain DateTime is bound
        // without a zone, and any other value leaves OracleValue untouched.
        if (parameterEx.Value is DateTimeOffset value2)
        {
          oraTimeStamp = new OracleTimeStamp(value2.DateTime, string.Format("{0}{1:00}:{2:00}", value2.Offset < TimeSpan.Zero ? "-" : "+", Math.Abs(value2.Offset.Hours), Math.Abs(value2.Offset.Minutes)));
          parameterEx.OracleValue = oraTimeStamp;
        }
        else if (parameterEx.Value is DateTime time)
        {
          oraTimeStamp = new OracleTimeStamp(time);
          parameterEx.OracleValue = oraTimeStamp;
        }

        parameterEx.OracleDbType = OracleDbType.TimeStampTZ;
      }
      else if (dbType == DbType.AnsiString || dbType == DbType.AnsiStringFixedLength || dbType == DbType.String ||
               dbType == DbType.StringFixedLength || dbType == DbType.Binary)
      {
        // Binary data bound to a Raw column becomes RAW. Otherwise the store type picks the string
        // or LOB type, and store types not listed leave the Oracle type as already set.
        if (dbType == DbType.Binary && entityDbType == OracleEntityDbType.Raw)
        {
          parameterEx.OracleDbType = OracleDbType.Raw;
        }
        else
        {
          switch (entityDbType)
          {
            case OracleEntityDbType.VarChar:
              parameterEx.OracleDbType = OracleDbType.VarChar;
              break;
            case OracleEntityDbType.Char:
              parameterEx.OracleDbType = OracleDbType.Char;
              break;
            case OracleEntityDbType.NVarChar:
              parameterEx.OracleDbType = OracleDbType.NVarChar;
              break;
            case OracleEntityDbType.NChar:
              parameterEx.OracleDbType = OracleDbType.NChar;
              break;
            case OracleEntityDbType.NClob:
              parameterEx.OracleDbType = OracleDbType.NClob;
              break;
            case OracleEntityDbType.Clob:
              parameterEx.OracleDbType = OracleDbType.Clob;
              break;
            case OracleEntityDbType.Long:
              parameterEx.OracleDbType = OracleDbType.Long;
              break;
            case OracleEntityDbType.Xml:
              parameterEx.OracleDbType = OracleDbType.Xml;
              break;
            case OracleEntityDbType.LongRaw:
              parameterEx.OracleDbType = OracleDbType.LongRaw;
              break;
            // These two store types are only recorded here; BindInputParameters later turns a guid
            // string into RAW and gives output cursors the cursor type.
            case OracleEntityDbType.RawGuidAsString:
              parameterEx.SetEntityDbType(OracleEntityDbType.RawGuidAsString);
              break;
            case OracleEntityDbType.Cursor:
              parameterEx.SetEntityDbType(OracleEntityDbType.Cursor);
              break;
          }
        }
      }
      else if (dbType == DbType.Boolean)
      {
        // Records how a bool is stored, for BindInputParameters to use. Default and Number both
        // mean numeric 1/0 storage, while other store types record nothing.
        switch (entityDbType)
        {
          case OracleEntityDbType.Boolean:
            parameterEx.SetEntityDbType(OracleEntityDbType.Boolean);
            break;
          case OracleEntityDbType.YesNoCharAsBoolean:
            parameterEx.SetEntityDbType(OracleEntityDbType.YesNoCharAsBoolean);
            break;
          case OracleEntityDbType.Default:
          case OracleEntityDbType.Number:
            parameterEx.SetEntityDbType(OracleEntityDbType.NumberAsBoolean);
            break;
        }
      }
      else
      {
        // All remaining types use the generic DbType mapping.
        parameterEx.DbType = dbType;
      }
    }

    /// <summary>
    /// Returns the first existing parameter with the same Oracle type, direction, size and value,
    /// or null if none matches. Values are compared with object.Equals, so arrays match only when
    /// they are the same instance.
    /// </summary>
    protected override DbParameterBase FindMatchingParameter(List<DbParameterBase> existingParameters,
      DbParameterBase probe)
    {
      OracleDbParameter other = (OracleDbParameter) probe;

      foreach (OracleDbParameter parameter in existingParameters)
        if (parameter.OracleDbType == other.OracleDbType &&
            parameter.Direction == other.Direction &&
            parameter.Size == other.Size &&
            object.Equals(parameter.Value, other.Value))
          return parameter;

      return null;
    }

    public override List<DbParameterBase> CreateProcedureParameters(DbFunctionExpression function)
    {
      List<DbParameterBase> parameters = new List<DbParameterBase>();
      // Each argument's size facet holds its OracleEntityDbType.
      foreach (ParameterReferenceExpression prm in function.GetArguments())
      {
        OracleDbParameter parameter = (OracleDbParameter) CreateParameter();
        parameter.SetPrimitiveKind(prm.GetTypeKind());
        parameter.ParameterName = prm.ParameterName;

        OracleEntityDbType dbType = (OracleEntityDbType) prm.GetSize();

        if (prm.Mode == System.Data.Entity.Core.Metadata.Edm.ParameterMode.Out)
        {
          // Out cursors skip ConfigureParameter: Cursor becomes an output cursor and FuncRefCursor
          // a return-value cursor.
          if (dbType == OracleEntityDbType.Cursor || dbType == OracleEntityDbType.FuncRefCursor)
          {
            parameter.OracleDbType = OracleDbType.Cursor;
            if (dbType == OracleEntityDbType.Cursor)
              parameter.Direction = ParameterDirection.Output;
            else
              parameter.Direction = ParameterDirection.ReturnValue;

            parameters.Add(parameter);
            continue;
          }
        }

        // Every other argument is configured by the base class, and its direction follows the EDM
        // parameter mode.
        ConfigureParameter(parameter, prm);
        parameter.Direction = ToParameterDirection(prm.Mode);
        parameters.Add(parameter);
      }

      //parameter for the result of the stored function execution
      if (!String.IsNullOrEmpty(function.GetResultSetParameterName()))
      {
        OracleDbParameter resultPrm = (OracleDbParameter) CreateParameter();
        resultPrm.SetPrimitiveKind(PrimitiveTypeKind.Default);
        resultPrm.ParameterName = function.GetResultSetParameterName();
        resultPrm.Direction = ParameterDirection.Output;
        resultPrm.OracleDbType = OracleDbType.Cursor;
        parameters.Add(resultPrm);
      }

      // When IsNullable() is true, a return-value parameter is added, typed from the function's
      // own size facet. A Table result adds no parameter, and a store type that ConvertToOraType
      // does not know throws.
      if (function.IsNullable())
      {
        OracleEntityDbType dbType =
          (OracleEntityDbType) ((TypedValueExpression) function).GetSize();
        OracleDbParameter resultPrm = (OracleDbParameter) CreateParameter();
        resultPrm.SetPrimitiveKind(PrimitiveTypeKind.Default);
        resultPrm.Direction = ParameterDirection.ReturnValue;

        if (dbType != OracleEntityDbType.Table)
        {
          if (dbType == OracleEntityDbType.Cursor)
            resultPrm.OracleDbType = OracleDbType.Cursor;
          else
            resultPrm.OracleDbType = ConvertToOraType(dbType);

          parameters.Add(resultPrm);
        }
      }

      return parameters;
    }

    /// <summary>
    /// Maps store types one to one, except that YesNoCharAsBoolean binds as CHAR; any unlisted type
    /// throws InvalidOperationException.
    /// </summary>
    private OracleDbType ConvertToOraType(OracleEntityDbType type)
    {
      switch (type)
      {
        case OracleEntityDbType.Number:
          return OracleDbType.Number;
        case OracleEntityDbType.Float:
          return OracleDbType.Float;
        case OracleEntityDbType.Double:
          return OracleDbType.Double;
        case OracleEntityDbType.Char:
          return OracleDbType.Char;
        case OracleEntityDbType.NChar:
          return OracleDbType.NChar;
        case OracleEntityDbType.VarChar:
          return OracleDbType.VarChar;
        case OracleEntityDbType.NVarChar:
          return OracleDbType.NVarChar;
        case OracleEntityDbType.Clob:
          return OracleDbType.Clob;
        case OracleEntityDbType.NClob:
          return OracleDbType.NClob;
        case OracleEntityDbType.Long:
          return OracleDbType.Long;
        case OracleEntityDbType.Date:
          return OracleDbType.Date;
        case OracleEntityDbType.TimeStamp:
          return OracleDbType.TimeStamp;
        case OracleEntityDbType.TimeStampTZ:
          return OracleDbType.TimeStampTZ;
        case OracleEntityDbType.TimeStampLTZ:
          return OracleDbType.TimeStampLTZ;
        case OracleEntityDbType.IntervalYM:
          return OracleDbType.IntervalYM;
        case OracleEntityDbType.IntervalDS:
          return OracleDbType.IntervalDS;
        case OracleEntityDbType.Blob:
          return OracleDbType.Blob;
        case OracleEntityDbType.Raw:
          return OracleDbType.Raw;
        case OracleEntityDbType.LongRaw:
          return OracleDbType.LongRaw;
        case OracleEntityDbType.RowId:
          return OracleDbType.RowId;
        case OracleEntityDbType.Xml:
          return OracleDbType.Xml;
        case OracleEntityDbType.YesNoCharAsBoolean:
          return OracleDbType.Char;
        default:
          throw new InvalidOperationException(string.Format("Unexpected store type '{0}'.", type));
      }
    }

    public override void BindInputParameters(IEnumerable<DbParameter> parameters,
      ProviderManifestBase manifest)
    {
      // Parameters already typed as cursors are skipped, as are those that are not
      // OracleDbParameter; an element that is not an OracleParameter fails the foreach cast.
      foreach (OracleParameter parameter in parameters)
        if (parameter is OracleDbParameter paramEx && parameter.OracleDbType != OracleDbType.Cursor)
        {
          OracleEntityDbType typeCode = paramEx.GetEntityDbType();

          switch (typeCode)
          {
            // True becomes 1 and false becomes 0, bound as NUMBER; a non-bool value keeps its
            // value but still gets the NUMBER type.
            case OracleEntityDbType.NumberAsBoolean:
              if (paramEx.Value != null && paramEx.Value is bool)
                paramEx.OracleValue = (bool) paramEx.Value ? 1 : 0;
              paramEx.OracleDbType = OracleDbType.Number;
              break;
            case OracleEntityDbType.YesNoCharAsBoolean:
              if (paramEx.Value != null && paramEx.Value is bool)
                paramEx.OracleValue = (bool) paramEx.Value ? "Y" : "N";
              paramEx.OracleDbType = OracleDbType.Char;
              break;
            // Guid and byte[] values pass through unchanged. Any other value is read as a string:
            // null or empty binds NULL, and other text must parse as a Guid, or it throws
            // FormatException, and then binds as RAW.
            case OracleEntityDbType.RawGuidAsString:
              if (paramEx.Value is Guid || paramEx.Value is byte[])
                break;
              else
              {
                string s = paramEx.Value as string;
                paramEx.Value = null;
                paramEx.OracleDbType = OracleDbType.Raw;
                if (String.IsNullOrEmpty(s))
                  paramEx.Value = null;
                else
                  paramEx.Value = new Guid(s);
              }

              break;
            // Cursor-typed parameters were already skipped above, so this only gives non-input
            // parameters the cursor type.
            case OracleEntityDbType.Cursor:
              if (paramEx.Direction != ParameterDirection.Input && paramEx.OracleDbType != OracleDbType.Cursor)
                paramEx.OracleDbType = OracleDbType.Cursor;
              break;
            case OracleEntityDbType.TransformedSpatial:
              ConvertSpatialValue(paramEx);
              break;
            // Receives the whole parameter sequence, not just this parameter.
            case OracleEntityDbType.DependentSpatialSrid:
              SetDependentSrid(paramEx, parameters);
              break;
          }
        }
    }

    public override void BindOutputParameters(IEnumerable<DbParameter> parameters,
      ProviderManifestBase manifest)
    {
      foreach (OracleParameter parameter in parameters)
        if (parameter is OracleDbParameter paramEx && parameter.OracleDbType != OracleDbType.Cursor)
        {
          // Null and DBNull outputs are left exactly as returned.
          if (paramEx.Value == null || paramEx.Value is DBNull)
            continue;

          // A 16-byte RAW is turned back into a Guid using the same byte order as
          // Guid.ToByteArray; RAW values of any other length stay byte arrays.
          if (paramEx.OracleDbType == OracleDbType.Raw)
          {
            if (paramEx.Value is byte[])
            {
              byte[] buffer = paramEx.Value as byte[];
              if (buffer.Length == 16)
                paramEx.Value = new Guid(buffer);
            }
          }
          else if (paramEx.GetEntityDbType() == OracleEntityDbType.NumberAsBoolean)
          {
            // Any nonzero number reads as true, and the type switches to BOOLEAN.
            if (paramEx.OracleValue is OracleNumber number)
            {
              paramEx.OracleValue = number.Value != 0;
              paramEx.OracleDbType = OracleDbType.Boolean;
            }
          }
          else if (paramEx.GetEntityDbType() == OracleEntityDbType.YesNoCharAsBoolean)
          {
            // Only the exact string "Y" reads as true; any other string is false.
            if (paramEx.OracleValue is string str)
            {
              paramEx.OracleValue = str == "Y";
              paramEx.OracleDbType = OracleDbType.Boolean;
            }
          }
          else if (paramEx.Direction == ParameterDirection.InputOutput ||
                   paramEx.Direction == ParameterDirection.Output)
          {
            // Output and input-output values are converted to the CLR type of the recorded
            // primitive kind, so a decimal 42 for an Int32 kind becomes int 42. Convert throws
            // OverflowException when the value is out of range, and other kinds keep their value.
            switch (paramEx.GetPrimitiveKind())
            {
              case PrimitiveTypeKind.Int32:
                paramEx.Value = Convert.ToInt32(paramEx.Value);
                break;
              case PrimitiveTypeKind.Int64:
                paramEx.Value = Convert.ToInt64(paramEx.Value);
                break;
              case PrimitiveTypeKind.Decimal:
                paramEx.Value = Convert.ToDecimal(paramEx.Value);
                break;
              case PrimitiveTypeKind.Double:
                paramEx.Value = Convert.ToDouble(paramEx.Value);
                break;
              case PrimitiveTypeKind.Single:
                paramEx.Value = Convert.ToSingle(paramEx.Value);
                break;
              case PrimitiveTypeKind.Int16:
                paramEx.Value = Convert.ToInt16(paramEx.Value);
                break;
              case PrimitiveTypeKind.Byte:
                paramEx.Value = Convert.ToByte(paramEx.Value);
                break;
              case PrimitiveTypeKind.SByte:
                paramEx.Value = Convert.ToSByte(paramEx.Value);
                break;
            }
          }
        }
    }

    /// <summary>
    /// Appends the new parameter to the list from GetParameters() and returns it so the caller can
    /// set its value.
    /// </summary>
    public OracleDbParameter AddParameter(OracleDbType oraType, ParameterDirection direction, string name)
    {
      OracleDbParameter parameter = new OracleDbParameter();
      parameter.ParameterName = name;
      parameter.OracleDbType = oraType;
      parameter.Direction = direction;

      GetParameters().Add(parameter);

      return parameter;
    }

    /// <summary>
    /// Shared instance for callers.
    /// </summary>
    internal static OracleParameterMapper Instance = new OracleParameterMapper();
  }
}
